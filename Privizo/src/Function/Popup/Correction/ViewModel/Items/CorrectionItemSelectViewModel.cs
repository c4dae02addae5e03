/*
 * View model for an adjustment item chosen only from a list of master options that share the
 * entry's CorrectionCode. RpContent_PropertyChanged rebuilds the list and restores the tick, flags
 * and stored choice with the write-back handlers detached. After that, user edits write the
 * choice's sequence and value into the entry and call ApplyValues inside an
 * UpdateStartUndo/UpdateExitUndo pair. That pair is an undo step in the panel, while in the popup
 * it only sets IsChanged against the loaded values.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.Correction.ViewModel.Items;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.Popup.Correction.ViewModel.Items
{
    /// <summary>
    /// 選択肢入力の補正項目用
    /// </summary>
    internal class CorrectionItemSelectViewModel : CorrectionItemViewModelBase
    {
        /// <summary>
        /// リストキャッシュ
        /// </summary>
        public ReactiveProperty<IEnumerable<CorrectionSelectionValue>> RpSelectionList { get; }

        /// <summary>
        /// 選択肢の選択値
        /// </summary>
        public ReactiveProperty<CorrectionSelectionValue> RpSelectionValue { get; }

        /// <summary>
        /// 初回の値
        /// </summary>
        private short? InitialSelectionSequence { get; set; }


        #region イベント

        public CorrectionItemSelectViewModel()
        {
            this.RpSelectionList = new ReactiveProperty<IEnumerable<CorrectionSelectionValue>>();
            this.RpSelectionValue = new ReactiveProperty<CorrectionSelectionValue>();
            this.RpContent.PropertyChanged += this.RpContent_PropertyChanged;
        }

        /// <summary>
        /// 補正情報が変更されたときの更新処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // コンテンツが変わるとTwoWayで繋がっているプロパティが変わってしまうのでイベント解除しておく
            RpSelect.PropertyChanged -= RpSelect_PropertyChanged;
            // RestoreInput sets RpSelectionValue, so its handler is detached as well, which keeps
            // a load from writing back to the entry.
            RpSelectionValue.PropertyChanged -= RpSelectionValue_PropertyChanged;
            RpIsInvalid.PropertyChanged -= RpIsInvalid_PropertyChanged;

            RpName.Value = GetName();
            // The list must be rebuilt before RestoreInput, which searches it for the stored
            // choice.
            SetSelectionList();

            // 入力値が同じならデータ更新しない
            RestoreInput();

            // 解除したイベントを登録し直す
            RpSelect.PropertyChanged += RpSelect_PropertyChanged;
            RpSelectionValue.PropertyChanged += RpSelectionValue_PropertyChanged;
            RpIsInvalid.PropertyChanged += RpIsInvalid_PropertyChanged;
        }

        /// <summary>
        /// 「補正項目ラベル」ビューを表示した時
        /// </summary>
        private void RpSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStartUndo();

            // 未選択状態かつ、選択肢選択値が未設定かつ、選択肢がある場合、選択肢の最初のアイテムを選択状態にする
            if (!RpSelect.Value && RpSelectionValue.Value == null && RpSelectionList.Value.Any())
            {
                // Runs when the tick has just been cleared and nothing is chosen. It selects the
                // lowest DisplayOrder option, which fires RpSelectionValue_PropertyChanged while
                // the handlers are attached. Example: orders 2, 5, 9 select the order 2 option.
                RpSelectionValue.Value = RpSelectionList.Value.First(x => x.DisplayOrder.Value == RpSelectionList.Value.Min(y => y.DisplayOrder.Value));
            }

            // StackBoardに補正情報を設定する
            RpContent.Value.IsSelected = RpSelect.Value;
            RpContent.Value.ApplyValues();

            UpdateExitUndo();
        }

        private void RpSelectionValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStartUndo();

            // 選択肢選択値をStackBoardに設定する
            RpContent.Value.SelectionSequence = RpSelectionValue.Value?.SelectionSequence.Value;
            // Clearing the choice stores a null sequence and an empty value, and any chosen option
            // stores both of its fields.
            RpContent.Value.InputValue = RpSelectionValue.Value?.SelectionValue.Value ?? string.Empty;

            RpContent.Value.ApplyValues();

            UpdateExitUndo();
        }

        private void RpIsInvalid_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStartUndo();

            RpContent.Value.IsInvalid = RpIsInvalid.Value;
            // Applying first means the IsFixed read below is the entry's state after this change.
            RpContent.Value.ApplyValues();

            // 物件補正画面で物件情報が選択状態になると、物件情報よりランクがLowの提案補正の物件情報がFixedになり直接編集不可になる。
            // そのため値が未入力の場合、StackBoardから再取得する
            RpFixed.Value = RpContent.Value.IsFixed;

            UpdateExitUndo();
        }
        #endregion
        #region Binding用メソッド

        /// <summary>
        /// Filters to the entry's CorrectionCode and orders by DisplayOrder. A null master
        /// collection gives an empty list, so Any() fails and nothing is defaulted.
        /// </summary>
        private void SetSelectionList()
        {
            // 選択肢項目リスト
            RpSelectionList.Value = CoreContext.Construction.DynamicMasterData.CorrectionMasterData.CorrectionSelectionValues?.Where(x => x.CorrectionCode.Value == RpContent.Value.CorrectionCode).OrderBy(x => x.DisplayOrder.Value).ToArray() ?? Enumerable.Empty<CorrectionSelectionValue>();
        }
        #endregion

        /// <summary>
        /// ボックス図に入力されている補正値や選択内容から画面UIに反映する
        /// </summary>
        private void RestoreInput()
        {
            // 補正情報を設定する
            RpSelect.Value = RpContent.Value.IsSelected;
            InitialSelect = RpSelect.Value;
            InitialInvalidSelect = RpContent.Value.IsInvalid;
            RpFixed.Value = RpContent.Value.IsFixed;
            RpIsInvalid.Value = RpContent.Value.IsInvalid;
            // Copied for display only, on load.
            RpIsSiteClosingCorrection.Value = RpContent.Value.IsSiteClosingCorrection;

            SetBorderColor();

            // 選択肢選択値を再設定
            RpSelectionValue.Value = null;
            InitialSelectionSequence = null;
            if (RpContent.Value.SelectionSequence.HasValue && !string.IsNullOrEmpty(RpContent.Value.InputValue))
            {
                // A stored choice is restored only when both a sequence and a non-empty value
                // exist and an option matches both of them.
                CorrectionSelectionValue value = RpSelectionList.Value.FirstOrDefault(x => x.SelectionSequence.Value == (RpContent.Value.SelectionSequence) && x.SelectionValue.Value == RpContent.Value.InputValue);
                // With no match, RpSelectionValue and InitialSelectionSequence stay cleared.
                if (value != null)
                {
                    RpSelectionValue.Value = value;
                    InitialSelectionSequence = value.SelectionSequence.Value;
                }
            }
        }
        #region Undo関連メソッド

        /// <summary>
        /// Undo開始時処理
        /// </summary>
        public override void UpdateStartUndo()
        {
            if (!IsPopup)
            {
                // The stack ids are cloned before the edit so the undo step can return to that
                // view.
                UndoRedoTransactionId = UndoRedo.StartTransactionMode();
                UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            }
        }

        /// <summary>
        /// Undo終了時処理
        /// </summary>
        public override void UpdateExitUndo()
        {
            if (IsPopup)
            {
                // Changed when the tick or invalid flag differs, or while ticked the chosen
                // sequence differs from the loaded one. Unlike the typed variants, a different
                // sequence still counts when the item is invalid.
                if (InitialSelect != RpSelect.Value || InitialInvalidSelect != RpIsInvalid.Value || (RpSelect.Value && InitialSelectionSequence != RpSelectionValue.Value?.SelectionSequence.Value))
                {
                    IsChanged = true;
                }else
                { 
                    IsChanged = false;
                }
            }
            else
            {
                // Commits the transaction from UpdateStartUndo as a Correction step, with the
                // stack ids from before and after the edit.
                UndoRedo.ExitTransactionMode(
                    UndoRedoTransactionId
                    , AddUndoStackReasonType.Correction
                    , new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, UndoRedoBeforeDisplayStackIdValue, UndoRedoBeforeSelectedStackIdValue, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value)
                );
            }
        }
        #endregion
    }
}
