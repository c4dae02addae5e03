/*
 * View model for an adjustment item that takes only a typed number, with a placeholder and an
 * input-check formula taken from the master entry that shares its CorrectionCode.
 * RpContent_PropertyChanged fills the UI from the selected entry with the write-back handlers
 * detached, and records the starting values. After that, ticking, invalidating or committing text
 * writes to the entry and calls ApplyValues inside an UpdateStartUndo/UpdateExitUndo pair. Outside
 * the popup that pair is one undo step. Inside the popup it only updates IsChanged through
 * IsChangedValue.
 */
using ActiproSoftware.Windows.Controls.Docking;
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
    /// 手入力の補正項目用
    /// </summary>
    internal class CorrectionItemInputViewModel : CorrectionItemViewModelBase
    {
        /// <summary>
        /// 補正値用InputTextBoxのValueプロパティ
        /// </summary>
        public ReactiveProperty<string> RpHoseiTextValue { get; }

        /// <summary>
        /// 補正値用InputTextBoxのplaceholderプロパティ
        /// </summary>
        public ReactiveProperty<string> RpPlaceHolderValue { get; }

        /// <summary>
        /// 補正値用InputTextBoxのFormulaプロパティ
        /// </summary>
        public ReactiveProperty<string> RpInputCheckFormula { get; }

        /// <summary>
        /// 初回の値
        /// </summary>
        private string InitialHoseiText { get; set; }


        #region イベント

        public CorrectionItemInputViewModel()
        {
            this.RpHoseiTextValue = new ReactiveProperty<string>();
            this.RpPlaceHolderValue = new ReactiveProperty<string>();
            this.RpInputCheckFormula = new ReactiveProperty<string>();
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
            // RestoreInput assigns RpIsInvalid too, so its handler is detached, which stops a load
            // from writing to the entry or opening an undo transaction.
            RpIsInvalid.PropertyChanged -= RpIsInvalid_PropertyChanged;

            RpName.Value = GetName();
            // Placeholder and formula are refreshed for each new entry, because they depend on its
            // CorrectionCode.
            GetPlaceHolderValue();

            // 入力値が同じならデータ更新しない
            RestoreInput();
            // 解除したイベントを登録し直す
            RpSelect.PropertyChanged += RpSelect_PropertyChanged;
            RpIsInvalid.PropertyChanged += RpIsInvalid_PropertyChanged;
        }

        /// <summary>
        /// 「補正項目ラベル」ビューを表示した時
        /// </summary>
        private void RpSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the tick is written here. There is no list, so nothing is defaulted when the
            // item is unticked.
            UpdateStartUndo();

            // StackBoardに補正情報を設定する
            RpContent.Value.IsSelected = RpSelect.Value;
            RpContent.Value.ApplyValues();

            UpdateExitUndo();
        }

        /// <summary>
        /// Public and without arguments, so the text is committed when the caller invokes it, not
        /// on every keystroke bound to RpHoseiTextValue.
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
                    // Stores the decimal's own text: "0012" becomes "12" and "3.40" stays "3.40".
                    // Parsing follows the current culture.
                    RpContent.Value.InputValue = value.ToString();
                }
                else
                {
                    RpContent.Value.InputValue = string.Empty;
                }
            }

            // Text that is empty or does not parse leaves InputValue empty before the apply.
            RpContent.Value.ApplyValues();

            UpdateExitUndo();
        }

        private void RpIsInvalid_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStartUndo();

            RpContent.Value.IsInvalid = RpIsInvalid.Value;
            // The entry is applied first, so RpFixed below reflects IsFixed after the entry has
            // recomputed.
            RpContent.Value.ApplyValues();

            // 物件補正画面で物件情報が選択状態になると、物件情報よりランクがLowの提案補正の物件情報がFixedになり直接編集不可になる。
            // そのため値が未入力の場合、StackBoardから再取得する
            RpFixed.Value = RpContent.Value.IsFixed;

            UpdateExitUndo();
        }
        #endregion
        /// <summary>
        /// ボックス図に入力されている補正値や選択内容から画面UIに反映する
        /// </summary>
        private void RestoreInput()
        {
            // 補正情報を設定する
            RpSelect.Value = RpContent.Value.IsSelected;
            // The tick and invalid flags captured here are the baseline for IsChangedValue.
            InitialSelect = RpSelect.Value;
            InitialInvalidSelect = RpContent.Value.IsInvalid;
            RpFixed.Value = RpContent.Value.IsFixed;
            RpIsInvalid.Value = RpContent.Value.IsInvalid;
            // The site-closing flag is copied on load only. No handler here writes it back.
            RpIsSiteClosingCorrection.Value = RpContent.Value.IsSiteClosingCorrection;

            // The text box shows the normalized stored value, and the same string becomes
            // InitialHoseiText, so an unchanged value compares equal.
            RpHoseiTextValue.Value = CreateTextForLostFocus(RpContent.Value.InputValue);
            InitialHoseiText = RpHoseiTextValue.Value;
            SetBorderColor();
        }

        #region フォーカス
        /// <summary>
        /// フォーカス離脱
        /// </summary>
        public string CreateTextForLostFocus(string value)
        {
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

            // Strips every "%" before parsing, so "-2.5%" becomes "-2.5". Empty input
            // returns empty without parsing.
            value = value.Replace("%", string.Empty);

            if (decimal.TryParse(value, out var result))
            {
                return result.ToString();
            }

            return string.Empty;
        }
        #endregion
        #region Binding用メソッド

        /// <summary>
        /// 補正値用InputTextBoxのplaceholderプロパティを取得
        /// </summary>
        private void GetPlaceHolderValue()
        {
            // Takes the first input definition whose CorrectionCode matches. A null master
            // collection yields null through the ?. operator.
            var correctionInputValue = CoreContext.Construction.DynamicMasterData.CorrectionMasterData.CorrectionInputValues?.Where(x => x.CorrectionCode.Value == RpContent.Value.CorrectionCode).FirstOrDefault();

            // When no definition matches, the placeholder and formula are cleared to null, as a new
            // item starts.
            if (correctionInputValue != null)
            {
                RpPlaceHolderValue.Value = correctionInputValue.PlaceHolderValue.Value;
                RpInputCheckFormula.Value = correctionInputValue.InputCheckFormula.Value;
            }
            else
            {
                RpPlaceHolderValue.Value = null;
                RpInputCheckFormula.Value = null;
            }
        }


        #endregion
        #region Undo関連メソッド

        /// <summary>
        /// Undo開始時処理
        /// </summary>
        public override void UpdateStartUndo()
        {
            if (!IsPopup)
            {
                // Outside the popup a transaction is opened and the current display and selected
                // stack ids are cloned as the view to restore.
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
                // In the popup, edits are tracked only as a change flag against the values from
                // RestoreInput.
                IsChanged = IsChangedValue();
            }
            else
            {
                // Ends the open transaction as a Correction step with the before and after stack
                // ids, in the Stack document view.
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
            // Abandons the open transaction. Does nothing in the popup, where no transaction is
            // opened.
            if (!IsPopup)
            {
                UndoRedo.BreakTransactionMode();
            }
        }

        /// <summary>
        /// プロパティの値が画面表示時から変更されているか
        /// </summary>
        public bool IsChangedValue()
        {
            // A changed tick or invalid flag always counts. The text counts only while ticked and
            // valid: start "5", now "6", ticked and valid is true, but the same edit with the item
            // invalid is false.
            if (InitialSelect != RpSelect.Value || InitialInvalidSelect != RpIsInvalid.Value || (RpSelect.Value && !RpIsInvalid.Value && InitialHoseiText != RpHoseiTextValue.Value))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
