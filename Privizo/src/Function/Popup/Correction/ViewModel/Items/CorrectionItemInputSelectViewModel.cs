/*
 * View model for an adjustment item that takes either a choice from a master list or a typed
 * number, and keeps the UI and the selected entry in RpContent in step. RpContent_PropertyChanged
 * loads the entry into the UI with the write-back handlers detached. After that, each user edit
 * writes to the entry and calls ApplyValues inside an UpdateStartUndo/UpdateExitUndo pair. Outside
 * the popup that pair records one undo step. Inside the popup it only recomputes IsChanged against
 * the Initial* values captured by RestoreInput.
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
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.Popup.Correction.ViewModel.Items
{
    /// <summary>
    /// 手入力、選択肢入力（選択肢＋手入力）の補正項目用
    /// </summary>
    internal class CorrectionItemInputSelectViewModel : CorrectionItemViewModelBase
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
        /// 補正値用InputTextBoxのValueプロパティ
        /// </summary>
        public ReactiveProperty<string> RpHoseiTextValue { get; }

        /// <summary>
        /// 初回の選択肢入力値
        /// </summary>
        private short? InitialSelectionSequence { get; set; }

        /// <summary>
        /// 初回の手入力値
        /// </summary>
        private string InitialHoseiText { get; set; }

        #region イベント

        public CorrectionItemInputSelectViewModel()
        {
            this.RpSelectionList = new ReactiveProperty<IEnumerable<CorrectionSelectionValue>>();
            this.RpSelectionValue = new ReactiveProperty<CorrectionSelectionValue>();
            this.RpHoseiTextValue = new ReactiveProperty<string>();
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
            // RestoreInput assigns RpSelectionValue as well, so its handler must also be off or
            // the load would be written back to the entry as if it were a user edit.
            RpSelectionValue.PropertyChanged -= RpSelectionValue_PropertyChanged;
            RpIsInvalid.PropertyChanged -= RpIsInvalid_PropertyChanged;

            // SetSelectionList has to run before RestoreInput, because RestoreInput looks up the
            // stored choice in RpSelectionList.
            RpName.Value = GetName();
            SetSelectionList();

            // 入力値が同じならデータ更新しない
            RestoreInput();

            // 解除したイベントを登録し直す
            RpSelect.PropertyChanged += RpSelect_PropertyChanged;
            // Re-attaching only after the restore means that from here on, only user edits reach
            // the entry and the undo history.
            RpSelectionValue.PropertyChanged += RpSelectionValue_PropertyChanged;
            RpIsInvalid.PropertyChanged += RpIsInvalid_PropertyChanged;
        }

        /// <summary>
        /// 「補正項目ラベル」ビューを表示した時
        /// </summary>
        private void RpSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The undo transaction opens before any write, so the default choice below and the
            // IsSelected change are grouped with the same before and after stack ids.
            UpdateStartUndo();

            // 未選択状態かつ、選択肢選択値と手入力値が未設定かつ、選択肢がある場合、選択肢の最初のアイテムを選択状態にする
            if (!RpSelect.Value && RpSelectionValue.Value == null && string.IsNullOrEmpty(RpHoseiTextValue.Value) && RpSelectionList.Value.Any())
            {
                // Runs only when the tick has just been cleared, no choice or text exists and
                // options exist. It picks the option with the lowest DisplayOrder: with orders 3,
                // 1, 2 it picks the one with 1. Its handler is detached for this assignment so it
                // stays inside this transaction, and the option's sequence and value are written
                // to the entry here before IsSelected.
                RpSelectionValue.PropertyChanged -= RpSelectionValue_PropertyChanged;
                RpSelectionValue.Value = RpSelectionList.Value.First(x => x.DisplayOrder.Value == RpSelectionList.Value.Min(y => y.DisplayOrder.Value));
                RpSelectionValue.PropertyChanged += RpSelectionValue_PropertyChanged;
                RpContent.Value.SelectionSequence = RpSelectionValue.Value.SelectionSequence.Value;
                RpContent.Value.InputValue = RpSelectionValue.Value.SelectionValue.Value;
            }

            // StackBoardに補正情報を設定する
            RpContent.Value.IsSelected = RpSelect.Value;
            // ApplyValues comes after the field is set, so the entry recomputes with the new tick
            // state.
            RpContent.Value.ApplyValues();

            UpdateExitUndo();
        }

        private void RpSelectionValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStartUndo();

            // A chosen option writes both its sequence and its value, then empties the typed text,
            // so the two inputs never hold values at the same time.
            if (RpSelectionValue.Value != null)
            {
                // 選択肢選択値をStackBoardに設定する
                RpContent.Value.SelectionSequence = RpSelectionValue.Value.SelectionSequence.Value;
                RpContent.Value.InputValue = RpSelectionValue.Value.SelectionValue.Value;

                // 手入力値をクリア
                RpHoseiTextValue.Value = string.Empty;
            }
            else
            {
                // 選択肢選択値をクリア
                RpContent.Value.SelectionSequence = null;
                // With no option chosen, the sequence becomes null and the value empty.
                // RestoreInput then treats the entry as typed input on the next load.
                RpContent.Value.InputValue = string.Empty;
            }

            RpContent.Value.ApplyValues();

            UpdateExitUndo();
        }

        private void RpIsInvalid_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStartUndo();

            RpContent.Value.IsInvalid = RpIsInvalid.Value;
            // IsFixed is read back only after ApplyValues, so RpFixed shows the entry's state
            // after the apply.
            RpContent.Value.ApplyValues();

            // 物件補正画面で物件情報が選択状態になると、物件情報よりランクがLowの提案補正の物件情報がFixedになり直接編集不可になる。
            // そのため値が未入力の場合、StackBoardから再取得する
            RpFixed.Value = RpContent.Value.IsFixed;

            UpdateExitUndo();
        }

        /// <summary>
        /// Takes no arguments and reads the current text, so the caller decides when the typed
        /// value is committed.
        /// </summary>
        public void RpHoseiTextValue_PropertyChanged()
        {
            UpdateStartUndo();

            if (string.IsNullOrEmpty(RpHoseiTextValue.Value))
            {
                RpContent.Value.InputValue = string.Empty;
            }
            else
            {
                // 手入力値をStackBoardの補正入力値に設定
                if (decimal.TryParse(RpHoseiTextValue.Value, out var value))
                {
                    // The stored value is the parsed decimal written back out, for example "007.5"
                    // becomes "7.5". The parse uses the current culture.
                    RpContent.Value.InputValue = value.ToString();
                }
                else
                {
                    // Text that does not parse, such as "abc", is stored as empty rather than as
                    // the raw text.
                    RpContent.Value.InputValue = string.Empty;
                }
            }

            // IsInvalid is written again before ApplyValues, so the apply uses the current invalid
            // flag together with the new value.
            RpContent.Value.IsInvalid = RpIsInvalid.Value;
            RpContent.Value.ApplyValues();

            UpdateExitUndo();
        }

        #endregion
        #region Binding用メソッド

        /// <summary>
        /// Options are filtered to the entry's CorrectionCode, sorted by DisplayOrder and copied to
        /// an array. If the master collection is null the list is empty, so the default pick in
        /// RpSelect_PropertyChanged never happens.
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
            // These starting values are the baseline that IsChangedValue compares against while in
            // the popup.
            InitialSelect = RpSelect.Value;
            InitialInvalidSelect = RpContent.Value.IsInvalid;
            RpFixed.Value = RpContent.Value.IsFixed;
            RpIsInvalid.Value = RpContent.Value.IsInvalid;
            SetBorderColor();

            // A null SelectionSequence means the entry holds typed input, so the text box is
            // filled. Otherwise the matching option is selected.
            if (RpContent.Value.SelectionSequence == null)
            {
                // 選択肢選択値が無い場合は、手入力値を表示
                RpSelectionValue.Value = null;
                InitialSelectionSequence = null;
                RpHoseiTextValue.Value = CreateTextForLostFocus(RpContent.Value.InputValue);
                // The baseline text is the normalized text, so reopening an unchanged value such
                // as "5.0" does not count as a change.
                InitialHoseiText = RpHoseiTextValue.Value;
            }
            else
            {
                // 選択肢選択値を再設定
                RpHoseiTextValue.Value = string.Empty;
                InitialHoseiText = string.Empty;
                CorrectionSelectionValue value = RpSelectionList.Value.FirstOrDefault(x => x.SelectionSequence.Value == (RpContent.Value.SelectionSequence) && x.SelectionValue.Value == RpContent.Value.InputValue);
                // The option must match both the sequence and the stored value. If none matches,
                // no option is shown as chosen.
                if (value != null)
                {
                    RpSelectionValue.Value = value;
                    InitialSelectionSequence = value.SelectionSequence.Value;
                }
                else
                {
                    RpSelectionValue.Value = null;
                    InitialSelectionSequence = null;
                }
            }
        }

        #region フォーカス
        /// <summary>
        /// フォーカス離脱
        /// </summary>
        public string CreateTextForLostFocus(string value)
        {
            // Normalizes through decimal: "12.50" stays "12.50" because decimal keeps its scale,
            // while "1e3" or "abc" fail the default number style and return empty.
            if (decimal.TryParse(value, out var result))
            {
                return result.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// フォーカス受け取り
        /// </summary>
        public string CreateTextForGotFocus(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Every "%" is removed before parsing, so "-5%" becomes "-5".
            value = value.Replace("%", string.Empty);

            if (decimal.TryParse(value, out var result))
            {
                return result.ToString();
            }

            return string.Empty;
        }
        #endregion
        #region Undo関連メソッド

        /// <summary>
        /// Undo開始時処理
        /// </summary>
        public override void UpdateStartUndo()
        {
            // Only the panel records undo. The display and selected stack ids are cloned before
            // the edit so the step can restore that view.
            if (!IsPopup)
            {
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
            // In the popup no undo step is written. IsChanged is recomputed after every edit
            // instead.
            if (IsPopup)
            {
                IsChanged = IsChangedValue();
            }
            else
            {
                // Closes the transaction opened by UpdateStartUndo as a Correction step in the
                // Stack view, with the stack ids from before and after the edit.
                UndoRedo.ExitTransactionMode(
                    UndoRedoTransactionId
                    , AddUndoStackReasonType.Correction
                    , new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, UndoRedoBeforeDisplayStackIdValue, UndoRedoBeforeSelectedStackIdValue, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value)
                    );
            }
        }

        /// <summary>
        /// Undo中断時処理
        /// </summary>
        public void BreakUndo()
        {
            // Drops an open transaction instead of recording it. It does nothing in the popup,
            // where none was opened.
            if (!IsPopup)
            {
                UndoRedo.BreakTransactionMode();
            }
        }

        /// <summary>
        /// プロパティの値が画面表示時から変更されているか
        /// </summary>
        private bool IsChangedValue()
        {
            // The tick or invalid flag differing from its start always counts as a change. The
            // choice and text count only while the item is ticked and valid: initial sequence 2
            // and current 3 is a change, but not if the item is marked invalid.
            if (InitialSelect != RpSelect.Value || InitialInvalidSelect != RpIsInvalid.Value
                || (RpSelect.Value && !RpIsInvalid.Value && (InitialSelectionSequence != RpSelectionValue.Value?.SelectionSequence.Value || InitialHoseiText != RpHoseiTextValue.Value)))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
