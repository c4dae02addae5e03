/*
 * Row view model for one addition-rate adjustment: shows its name, rate, selection, invalid flag
 * and fixed state, and writes toggles back to the adjustment. A content change reloads every
 * displayed value with the toggle handlers detached. Each later toggle runs ApplyValues between
 * UpdateStartUndo and UpdateExitUndo. Outside the popup that pair wraps the change in one undo
 * transaction. Inside the popup it only marks whether the row differs from its loaded state.
 */
namespace Privizo.Function.Popup.Correction.ViewModel.Items
{
    using Reactive.Bindings;
    using Privizo.Core;
    using Privizo.Core.Entities.Construction;
    using Privizo.Core.Entities.Correction;
    using Privizo.Core.Entities.Stack;
    using Privizo.Core.Inheritences;
    using Privizo.Core.Managers;
    using Privizo.Core.UndoRedo;
    using Privizo.Function.Popup.Bases.ViewModel;
    using Privizo.Types;
    using System.Collections.Generic;
    using System.ComponentModel;

    internal class CorrectionItemAdditionRateViewModel : CorrectionItemViewModelBase
    {
        public ReactivePropertySlim<string> RpAdditionRate { get; } = new ReactivePropertySlim<string>(string.Empty);

        public CorrectionItemAdditionRateViewModel()
        {
            this.RpContent.PropertyChanged += this.RpContent_PropertyChanged;
        }

        private void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handlers are detached while values are restored, otherwise loading a new adjustment
            // would fire the toggle handlers and write and record a change the user never made.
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
        /// Invalidating can change whether the adjustment is fixed, so the fixed flag is read back
        /// after ApplyValues.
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
            // These starting values are what UpdateExitUndo compares against in popup mode.
            this.InitialSelect = this.RpSelect.Value;
            this.InitialInvalidSelect = RpContent.Value.IsInvalid;

            //抑止処理
            //追加率こうか・・・固定の状態を変化させるものはないけど、一応
            RpFixed.Value = RpContent.Value.IsFixed;

            // The cast assumes the content always holds an addition-rate adjustment; another type
            // throws here.
            RpAdditionRate.Value = ((CorrectionAdditionRateEntity)RpContent.Value.Correction).AdditionRate.Value;
            RpIsInvalid.Value = RpContent.Value.IsInvalid;

            SetBorderColor();
        }

        /// <summary>
        /// Starts a transaction only outside the popup, and keeps the display and selected ids from
        /// before the change for the undo view.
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
                // Example: loaded selected, toggled off and then on again, gives IsChanged false,
                // because only the final state against the loaded one counts.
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
                // Closes the transaction with the view before and after the change, so undo can
                // return to where the user was.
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
