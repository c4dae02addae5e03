/*
 * Keeps the user's list of measurement units. It loads them in display order, lets names be added
 * with a duplicate check and selected rows be removed, and on save replaces the entire stored
 * table with the list on screen. The isChanged flag records any add or delete so IsUpdateTarget
 * can report pending work, and display order is rebuilt from list position when saving.
 */
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Privizo.Common.Utility;

namespace Privizo.Function.StackSetting.ViewModel
{
    /// <summary>
    /// オリジナル単位の入力制御
    /// </summary>
    public class OriginalUnitSettingViewModel : AbstractSettingViewModel
    {
        /// <summary>
        /// Set to true by Add and Delete once they actually change the list; IsUpdateTarget reads
        /// it.
        /// </summary>
        private bool isChanged = false;

        #region バインドプロパティ

        public override string Title { get; } = "オリジナル単位";

        /// <summary>
        /// ビュー通知（表示を要求）
        /// </summary>
        public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; }

        /// <summary>
        /// 追加ボタンのコマンド
        /// </summary>
        public ReactiveCommand RcAdd { get; }

        /// <summary>
        /// 削除ボタンのコマンド
        /// </summary>
        public ReactiveCommand RcDelete { get; }

        /// <summary>
        /// <see cref="RcAdd"/>エラー時のメッセージ。
        /// </summary>
        public ReactiveProperty<string> RpErrorMessage { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// 単位リスト。
        /// </summary>
        public ObservableCollection<UnitViewModel> OriginalUnits { get; } = new ObservableCollection<UnitViewModel>();

        /// <summary>
        /// 新規単位の追加フォーム。
        /// </summary>
        public UnitViewModel NewUnit { get; }

        #endregion

        /// <summary>
        /// One unit row: its name plus a selection flag that Delete uses to choose which rows to
        /// remove.
        /// </summary>
        public class UnitViewModel : BindableBase
        {
            public UnitViewModel(string name) { RpName.Value = name; }
            public ReactiveProperty<string> RpName { get; } = new ReactiveProperty<string>();
            public ReactiveProperty<bool> RpIsSelected { get; } = new ReactiveProperty<bool>();
        }

        /// <summary>
        /// 追加ボタン処理。
        /// </summary>
        public OriginalUnitSettingViewModel()
        {
            ShowMessageRequest = new InteractionRequest<MessageBoxConfirmation>();
            RcAdd = new ReactiveCommand().WithSubscribe(Add);
            RcDelete = new ReactiveCommand().WithSubscribe(Delete);
            NewUnit = new UnitViewModel("");
            NewUnit.RpName.Subscribe(OnNewUnitNameChanged);
        }

        private void Add()
        {
            ClearMessage();
            // The input is trimmed and null is treated as empty, so "  m  " is stored as "m" and
            // blank input shows the prompt message. The duplicate check is an exact string
            // comparison.
            var name = NewUnit.RpName.Value?.Trim() ?? "";
            if (!string.IsNullOrEmpty(name))
            {
                if (OriginalUnits.Any(x => x.RpName.Value == name))
                {
                    RpErrorMessage.Value = name + "は既に存在しています。";
                    return;
                }

                OriginalUnits.Add(new UnitViewModel(name));
                NewUnit.RpName.Value = "";
                isChanged = true;
            }
            else
            {
                RpErrorMessage.Value = "単位を入力してください。";
            }
        }

        /// <summary>
        /// 削除ボタン処理。
        /// </summary>
        private void Delete()
        {
            ClearMessage();
            // ToArray takes a snapshot so removing rows does not alter the sequence being
            // enumerated. isChanged is set only if at least one row was selected.
            foreach (var selected in OriginalUnits.Where(x => x.RpIsSelected.Value).ToArray())
            {
                OriginalUnits.Remove(selected);
                isChanged = true;
            }
        }

        /// <summary>
        /// メッセージをクリアする。
        /// </summary>
        private void ClearMessage()
        {
            RpErrorMessage.Value = "";
        }

        /// <summary>
        /// 入力中の単位が変更されたときの処理。
        /// </summary>
        private void OnNewUnitNameChanged(string name)
        {
            // Any edit to the new-unit input clears a stale error message.
            ClearMessage();
        }

        /// <summary>
        /// 初期化の個別処理を実装する。
        /// </summary>
        protected override void InitializeInternal()
        {
            using (var db = new UnitDBContext())
            {
                // ToList runs the query while the context is still open; building the view models
                // then happens in memory.
                var data = db.Units.OrderBy(x => x.DisplayOrder).ToList().Select(x => new UnitViewModel(x.Unit));
                OriginalUnits.AddRange(data);
            }
        }

        /// <summary>
        /// バリデーション処理の個別実装。
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            var name = NewUnit.RpName.Value?.Trim() ?? "";
            // The prompt appears only for a non-empty name that is not already listed. The method
            // returns true either way, because Add reports its own errors.
            if (!string.IsNullOrEmpty(name) && !OriginalUnits.Any(x => x.RpName.Value == name))
            {
                // 未入力で放置されている入力フォームの入力値に警告を出す
                var message = new MessageBoxConfirmation
                {
                    Content = $"入力中の{name}はまだ追加されていません。\n追加しますか？",
                    Button = MessageBoxButton.YesNo
                };
                ShowMessageRequest.Raise(message, x =>
                {
                    if (x.Confirmed)
                    {
                        Add();
                    }
                });
            }
            return true;
        }

        /// <summary>
        /// 更新対象判定の個別処理を実装する。
        /// </summary>
        /// <returns>更新対象ならばtrue</returns>
        public override bool IsUpdateTarget()
        {
            // Text typed into the form but not yet added also counts as a pending change.
            return isChanged || !string.IsNullOrEmpty(NewUnit.RpName.Value);
        }

        /// <summary>
        /// 保存の個別処理を実装する。
        /// </summary>
        public override void Save()
        {
            // Display order is the list position plus one, so the first unit gets 1. The query is
            // deferred and runs when AddRange enumerates it inside the context.
            var entities = OriginalUnits.Select((x, i) => new OriginalUnitDbEntity { Unit = x.RpName.Value, DisplayOrder = i + 1 });
            using (var db = new UnitDBContext())
            {
                // All stored rows are removed and the whole list is added back, and a single
                // SaveChanges commits both steps together.
                db.Units.RemoveRange(db.Units);
                db.Units.AddRange(entities);
                db.SaveChanges();
            }
        }
    }
}
