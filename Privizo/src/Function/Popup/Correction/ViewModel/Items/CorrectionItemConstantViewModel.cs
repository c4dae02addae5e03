/*
 * Row view model for one constant-value adjustment. It shows its name, the entered value as text,
 * selection, invalid flag and fixed state. Toggles write back to the adjustment through
 * ApplyValues, bracketed by UpdateStartUndo and UpdateExitUndo. Outside the popup that bracket is
 * one undo transaction with view state. Inside the popup it only sets IsChanged by comparing with
 * the values loaded in RestoreInput.
 */
namespace Privizo.Function.Popup.Correction.ViewModel.Items
{
    using Reactive.Bindings;
    using Privizo.Core;
    using Privizo.Core.Entities.Construction;
    using Privizo.Core.Entities.Correction;
    using Privizo.Core.Entities.Stack;
    using Privizo.Core.UndoRedo;
    using Privizo.Core.Inheritences;
    using Privizo.Core.Managers;
    using Privizo.Function.Popup.Bases.ViewModel;
    using Privizo.Types;
    using System.Collections.Generic;
    using System.ComponentModel;

    internal class CorrectionItemConstantViewModel : CorrectionItemViewModelBase
    {
        public ReactiveProperty<string> RpHoseiTextValue { get; } = new ReactiveProperty<string>();

        public CorrectionItemConstantViewModel()
        {
            this.RpContent.PropertyChanged += this.RpContent_PropertyChanged;
        }

        private void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handlers stay detached while the new content is loaded, so restoring values does not
            // run ApplyValues or add undo steps.
            this.RpSelect.PropertyChanged -= this.RpSelect_PropertyChanged;
            this.RpIsInvalid.PropertyChanged -= this.RpIsInvalid_PropertyChanged;

            this.RpName.Value = this.GetName();
            this.RestoreInput();

            this.RpSelect.PropertyChanged += this.RpSelect_PropertyChanged;
            this.RpIsInvalid.PropertyChanged += this.RpIsInvalid_PropertyChanged;
        }

        private void RpSelect_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateStartUndo();

            //抑止処理
            RpContent.Value.IsSelected = RpSelect.Value;
            RpContent.Value.ApplyValues();

            this.UpdateExitUndo();
        }

        /// <summary>
        /// ApplyValues may change the fixed state after an invalid toggle, so the row re-reads it
        /// afterwards.
        /// </summary>
        private void RpIsInvalid_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateStartUndo();

            //抑止処理
            RpContent.Value.IsInvalid = RpIsInvalid.Value;
            RpContent.Value.ApplyValues();

            //ApplyValuesによって固定状態が変わるので
            this.RpFixed.Value = RpContent.Value.IsFixed;

            this.UpdateExitUndo();
        }

        private void RestoreInput()
        {
            //初期値
            RpSelect.Value = RpContent.Value.IsSelected;
            // The values loaded here are the baseline for IsChanged in popup mode.
            this.InitialSelect = this.RpSelect.Value;
            this.InitialInvalidSelect = RpContent.Value.IsInvalid;

            //抑止処理
            //一定値だからないか・・・固定の状態を変化させるものはないけど、一応
            RpFixed.Value = RpContent.Value.IsFixed;

            // The text comes from the stored input value when content is loaded; the toggle
            // handlers never reload it.
            RpHoseiTextValue.Value = RpContent.Value.InputValue;
            RpIsInvalid.Value = RpContent.Value.IsInvalid;

            SetBorderColor();
        }

        /// <summary>
        /// Outside the popup each toggle is its own transaction, and the display and selected ids
        /// are cloned before the change for the undo view.
        /// </summary>
        public override void UpdateStartUndo()
        {
            if (!this.IsPopup)
            {
                this.UndoRedoTransactionId = UndoRedo.StartTransactionMode();
                this.UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                this.UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            }
        }

        public override void UpdateExitUndo()
        {
            if (this.IsPopup)
            {
                // Compares only final against loaded values, so toggling back to the starting
                // state clears IsChanged.
                if (this.InitialSelect != this.RpSelect.Value || this.InitialInvalidSelect != this.RpIsInvalid.Value)
                {
                    this.IsChanged = true;
                }
                else
                {
                    this.IsChanged = false;
                }
            }
            else
            {
                // Records the change as an adjustment edit together with the view before and after
                // it.
                UndoRedo.ExitTransactionMode(
                    this.UndoRedoTransactionId,
                    AddUndoStackReasonType.Correction,
                    view: new UndoRedoStackView(
                        App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack,
                        this.UndoRedoBeforeDisplayStackIdValue, this.UndoRedoBeforeSelectedStackIdValue,
                        App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
            }
        }
    }
}
