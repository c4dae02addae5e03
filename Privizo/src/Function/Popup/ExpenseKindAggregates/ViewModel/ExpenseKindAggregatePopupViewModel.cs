/*
 * Builds the popup's list of expense-kind aggregate rows for the selected stack and applies
 * check-box toggles to that stack's entities with undo support. The list is rebuilt from scratch,
 * with old rows disposed first, whenever the selected stack ID changes or the notifier is
 * received. A toggle registers three undo entries around the IsSelected change, so the stack is
 * recalculated after the flag is set in both the undo and the redo direction. Free-loan machinery
 * rows that are unchecked are disabled, and turning free-loan on from here throws. IsChanged
 * compares the current checks with a snapshot taken when the list was built.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.Bases.ViewModel;
using Privizo.Model.Notifiers;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Privizo.Function.Popup.ExpenseKindAggregates.ViewModel
{
    /// <summary> 集計欄の表示/非表示 </summary>
    internal class ExpenseKindAggregatePopupViewModel : PopupViewModelBase, IDisposable
    {
        #region Property

        /// <summary>
        /// Copied onto each row only when rows are created. A change made after the list is built
        /// reaches the rows only at the next rebuild.
        /// </summary>
        public bool IsPopup { get; set; } = false;

        /// <summary> 変更されているか </summary>
        public bool IsChanged { get { return this.IsChangedAggregates(); } }

        /// <summary> 初期設定値の集計リスト (bool = IsChecked) </summary>
        private IEnumerable<(string Code, bool IsChecked)> InitialAggregates { get; set; } = Enumerable.Empty<(string Code, bool IsChecked)>();

        /// <summary>
        /// Master list that is reloaded on every InitializeItems. Each stack entity is paired with
        /// its entry by code, and gets null when the code is absent.
        /// </summary>
        private IEnumerable<ExpenseKindAggregate> ExpenseKindAggregates { get; set; }

        #endregion

        #region ReactiveProperty

        /// <summary> コレクション </summary>
        public ReactivePropertySlim<IEnumerable<ExpenseKindAggregateItem>> RpExpenseKindAggregateItems { get; } = new ReactivePropertySlim<IEnumerable<ExpenseKindAggregateItem>>(null, ReactivePropertyMode.DistinctUntilChanged);

        /// <summary> ガイドの表示 </summary>
        public ReactivePropertySlim<bool> RpIsNothingGuide { get; } = new ReactivePropertySlim<bool>(false, ReactivePropertyMode.DistinctUntilChanged);

        /// <summary> 集計欄の有効/無効 </summary>
        public ReactivePropertySlim<bool> RpIsShowSyuukeiList { get; } = new ReactivePropertySlim<bool>(true, ReactivePropertyMode.DistinctUntilChanged);

        #endregion

        #region Action
        /// <summary> 選択スタック変更時に呼ぶアンドゥ操作メソッド </summary>
        public Action UpdateUndo { get; set; } = new Action(() => { return; });
        #endregion

        #region Notifier
        /// <summary>
        /// Receiving from this notifier triggers a rebuild. The subscription is removed and the
        /// notifier disposed in Dispose.
        /// </summary>
        private ExpenseKindAggregateNotifier ExpenseKindAggregateNotifier { get; } = new ExpenseKindAggregateNotifier();
        #endregion

        #region Constructor

        /// <summary>
        /// In the designer, only dummy rows are set and no events are subscribed. At run time, the
        /// notifier subscription comes first, then the initial build, then the stack-change
        /// subscription.
        /// </summary>
        public ExpenseKindAggregatePopupViewModel()
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                this.SetDesignDummyData();
            }
            else
            {
                // 必要なオブジェクトの受信登録
                this.ExpenseKindAggregateNotifier.Received += this.ExpenseKindAggregateNotifier_Raised;

                this.InitializeItems();

                // OnExecute内で表示スタックが変更されても、描画段数の変更が反映されるため
                CoreContext.Construction.RpSelectedStackId.PropertyChanged += this.RpSelectedStackId_PropertyChanged;
                return;
            }
        }

        #endregion

        #region Command

        public override BaseStackEntity GetTargetStack()
        {
            var selectedStackId = CoreContext.Construction.RpSelectedStackId.Value;
            if (selectedStackId == null) return null;

            return CoreContext.Construction.StackNodes.GetStack(selectedStackId);
        }

        /// <summary> 集計に含むか？チェックボックスが選択された際の処理 </summary>
        private void AggregateItemSelectionChanged(string expenseKindAggregateCode, bool isSelected)
        {
            // With no selected stack the method returns before registering any undo entry, so the
            // toggle leaves no history.
            var stackEntity = this.GetTargetStack();
            if (stackEntity == null) return;

            var stackManager = CoreContext.StackManager;
            var selectedStackId = stackEntity.StackId;

            // Entities are taken in list order. First below throws if expenseKindAggregateCode is
            // not among them.
            var expenseKindAggregateItems = RpExpenseKindAggregateItems.Value.Select(x => x.RpExpenseKindAggregateEntity.Value).ToArray();

            // 単価更新前の状態をアンドゥ登録
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() => { return; })
                , new UndoRedoHistoryAction.RecordableAction(
                    () =>
                    {
                        // This is the undo half of the first entry. Undo replays entries in
                        // reverse, so it runs last, after the second entry has restored the flag,
                        // and recalculation sees the restored state.
                        stackManager.CalculateLowerAndUpper(selectedStackId, false);
                        stackManager.EvaluateUpperErrors(selectedStackId); // 自分自身と下層段をチェック
                        this.SetVisibleAndEnable();
                        this.ExpenseKindAggregateNotifier.Notify();
                    })
                , AddUndoStackReasonType.None); // 仕様書では InputFreeLoanFromPopup のため「None」)

            // 切替前の状態を判定
            bool IsFreeLoadAfter = expenseKindAggregateItems.Any(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine && x.IsSelected.Value);

            // 対象のアイテムを取得
            var target = expenseKindAggregateItems.First(x => x.ExpenseKindAggregateCode.Value == expenseKindAggregateCode);

            // 切替前の状態を退避
            var beforeTargetValue = target.Clone();

            // Redo sets the new flag and undo restores the flag kept in beforeTargetValue. Only
            // IsSelected is touched.
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(
                    () =>
                    {
                        target.IsSelected.Value = isSelected;
                    })
                , new UndoRedoHistoryAction.RecordableAction(
                    () =>
                    {
                        target.IsSelected.Value = beforeTargetValue.IsSelected.Value;
                    })
                , AddUndoStackReasonType.None);// 仕様書では InputFreeLoanFromPopup のため「None」)

            // 単価を計算する
            bool IsFreeLoadNow = expenseKindAggregateItems.Any(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine && x.IsSelected.Value);
            // The checks below are evaluated after the toggle is registered. Free-loan off before
            // and on now, as when checking a free-loan row, throws. Free-loan on before and off
            // now, as when unchecking the only selected free-loan row, restores general unit
            // prices via GeneralUnitPriceToUnitPrice before the recalculation entry is added.
            if (!IsFreeLoadAfter && IsFreeLoadNow) throw new Exception("無償貸付の画面からのONは不可");
            if (IsFreeLoadAfter && !IsFreeLoadNow) stackManager.GeneralUnitPriceToUnitPrice(selectedStackId); // 無償貸付 → 無償貸付以外なら一般単価を復元、無償リース以外に設定するタイミングで換算処理

            // 単価更新後の状態をアンドゥ登録
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(
                    () =>
                    {
                        // This is the redo half of the last entry. Redo replays entries forward,
                        // so it runs after the second entry has set the new flag.
                        stackManager.CalculateLowerAndUpper(selectedStackId, false);
                        stackManager.EvaluateUpperErrors(selectedStackId); // 自分自身と下層段をチェック
                        this.SetVisibleAndEnable();
                        this.ExpenseKindAggregateNotifier.Notify();
                    })
                , new UndoRedoHistoryAction.RecordableAction(() => { return; })
                , AddUndoStackReasonType.None); // 仕様書では InputFreeLoanFromPopup のため「None」)

        }

        #endregion

        #region EventHandler

        /// <summary>
        /// UpdateUndo runs before the rebuild; its default does nothing.
        /// </summary>
        private void RpSelectedStackId_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateUndo?.Invoke();
            this.InitializeItems();
        }


        private void ExpenseKindAggregateNotifier_Raised(object sender, EventArgs e)
        {
            this.InitializeItems();
        }

        #endregion

        #region private method

        /// <summary>
        /// Steps run in this order: dispose the old rows, clear the list, reset the snapshot,
        /// reload the master, pick the aggregates by stack type, build the rows, then set the
        /// guide.
        /// </summary>
        private void InitializeItems()
        {
            this.DisposeExpenseKindAggregateItems();
            this.RpExpenseKindAggregateItems.Value = null;

            this.InitialAggregates = Enumerable.Empty<(string Code, bool IsChecked)>();
            this.ExpenseKindAggregates = CoreContext.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates.ToArray();

            // 選択中の段数を取得し、選択中の段数の構成内容から、費目集計を取得

            var stack = this.GetTargetStack();
            // A null stack, or any other stack type, falls to the discard arm and yields an empty
            // sequence.
            var expenseKindAggregates = stack switch
            {
                StackEntity stackEntity => stackEntity.ExpenseKindAggregates,
                Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack unitPriceStack => unitPriceStack.ExpenseKindAggregates,
                _ => Enumerable.Empty<Core.Entities.Expenses.ExpenseKindAggregateEntity>(),
            };
            this.CreateExpenseKindAggregateItems(expenseKindAggregates);

            // For an empty stack, CreateExpenseKindAggregateItems returns early and leaves the
            // value null, so the guide is shown. With eight rows it is hidden.
            this.RpIsNothingGuide.Value = this.RpExpenseKindAggregateItems.Value == null || this.RpExpenseKindAggregateItems.Value.Count() == 0;
        }

        private void CreateExpenseKindAggregateItems(IEnumerable<Core.Entities.Expenses.ExpenseKindAggregateEntity> expenseKindAggregates)
        {
            if (expenseKindAggregates == null || !expenseKindAggregates.Any()) return;

            // Each row pairs the stack's entity with the master entry that has the same code and
            // receives AggregateItemSelectionChanged as its callback.
            ExpenseKindAggregateItem[] newItems = expenseKindAggregates.Select(x => new ExpenseKindAggregateItem(x, ExpenseKindAggregates.FirstOrDefault(y => y.ExpenseKindAggregateCode.Value == x.ExpenseKindAggregateCode.Value), AggregateItemSelectionChanged) { IsPopup = IsPopup }).ToArray();
            // InitialAggregates is taken from these rows right after assignment, so it records the
            // checks as built, before the user edits anything.
            this.RpExpenseKindAggregateItems.Value = newItems;

            // 初期値のタプルを作成
            this.InitialAggregates = this.RpExpenseKindAggregateItems.Value.Select(x => (x.ExpenseKindAggregateCode, x.RpIsChecked.Value)).ToArray();

            // 有効/無効の切り替え
            this.SetVisibleAndEnable();
        }

        /// <summary>
        /// This only ever sets RpIsEnabled to false. A row becomes enabled again only when the list
        /// is rebuilt, because new rows start enabled.
        /// </summary>
        private void SetVisibleAndEnable()
        {
            if (this.RpExpenseKindAggregateItems.Value == null) return;

            foreach (var item in this.RpExpenseKindAggregateItems.Value)
            {
                var IsFreeLoadAggregate = item.RpExpenseKindAggregateEntity.Value.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine;
                if (IsFreeLoadAggregate && !item.RpExpenseKindAggregateEntity.Value.IsSelected.Value)
                {
                    // 無償貸付の場合、チェックされていなければ
                    item.RpIsEnabled.Value = false;
                }
            }
        }

        /// <summary>
        /// Disposes the rows but leaves the property value in place. InitializeItems clears it
        /// afterwards.
        /// </summary>
        private void DisposeExpenseKindAggregateItems()
        {
            if (this.RpExpenseKindAggregateItems.Value != null)
            {
                foreach (var item in this.RpExpenseKindAggregateItems.Value)
                {
                    item.Dispose();
                }
            }
        }

        /// <summary>
        /// The snapshot and the rows are joined on code, and any mismatch counts as a change. For
        /// example, with initial (A0001, true), (A0002, false) and A0001 now unchecked, the result
        /// is true. Codes present on only one side are ignored.
        /// </summary>
        private bool IsChangedAggregates()
        {
            if (this.RpExpenseKindAggregateItems.Value == null || this.RpExpenseKindAggregateItems.Value.Count() == 0) return false;

            // 初期状態の Code とチェック状態を取得し、Code をキーにアイテムの状態と Join して比較
            var changes = InitialAggregates
                .Join(this.RpExpenseKindAggregateItems.Value, init => init.Code, dest => dest.ExpenseKindAggregateCode, (init, dest) => (init.Code, init.IsChecked, dest.RpIsChecked.Value));

            // 変更があるか
            return changes.Any(x => x.IsChecked != x.Value);
        }

        #endregion

        #region design

        /// <summary>
        /// Dummy rows carry no entity, so SetVisibleAndEnable is not run for them.
        /// </summary>
        private void SetDesignDummyData()
        {
            // デザイン用のダミーデータを作成
            var items = new List<ExpenseKindAggregateItem>()
            {
                new ExpenseKindAggregateItem("A0001", "特殊製品", "", 0, false),
                new ExpenseKindAggregateItem("A0002", "共通仮設費", "",  1, true),
                new ExpenseKindAggregateItem("A0003", "現場管理費", "",  2, false),
                new ExpenseKindAggregateItem("A0004", "一般管理費", "",  3, false),
                new ExpenseKindAggregateItem("A0005", "諸経費", "",  4, false),
                new ExpenseKindAggregateItem("A0006", "率掛け処理", "",  5, false),
                new ExpenseKindAggregateItem("A0007", "スクラップ費", "",  6, false),
                new ExpenseKindAggregateItem("A0008", "交通誘導員集計", "",  7, false),
            };
            this.RpExpenseKindAggregateItems.Value = items;
            this.RpIsNothingGuide.Value = false;
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// The stack subscription is removed first, so a stack change cannot trigger a rebuild
        /// while the rows and the notifier are being released.
        /// </summary>
        public void Dispose()
        {
            // 表示中の段数バインド解除
            CoreContext.Construction.RpSelectedStackId.PropertyChanged -= this.RpSelectedStackId_PropertyChanged;

            this.DisposeExpenseKindAggregateItems();
            this.RpExpenseKindAggregateItems.Dispose();
            this.ExpenseKindAggregates = null;

            // 受信の解除
            this.ExpenseKindAggregateNotifier.Received -= this.ExpenseKindAggregateNotifier_Raised;
            // Notifierの廃棄
            this.ExpenseKindAggregateNotifier.Dispose();

            DocumentManager.ClearPopupInstance();
        }
        #endregion
    }
}
