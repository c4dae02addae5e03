/*
 * Backs the property panel for a rate detail row. The constructor reads the selected stack and its
 * node view model, formats the update date, loads the basic-unit-price rate details from the
 * database and builds the sundry-expense target list for sibling rows. Opening the
 * sundry-expense-number popup starts an undo transaction and records the displayed and selected
 * stack ids. Closing it ends that transaction, so every change made while the popup was open
 * undoes as one step. Dispose releases the popup handler and the target list.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common.Utility;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.Interface;
using Privizo.Function.Popup.SundryExpenseKind.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel
{
    /// <summary>
    /// 率明細表示のViewModel
    /// </summary>
    internal class JigyosonsituViewModel : BaseCommonViewModel, ISundryExpenseNumberVMObject  // 単価表専用ViewModel
    {
        /// <summary>
        /// Null when the database query in GetRateDetails throws, so bindings must tolerate a
        /// missing list.
        /// </summary>
        public IEnumerable<RateDetailDBEntity> RateDetails { get; }

        /// <summary>公害防止経費への計上対象</summary>
        public SundryExpenseTargetViewModel SundryExpenseTarget { get; }

        /// <summary>数量更新日</summary>
        public string UpdateDate { get; }


        /// <summary>Open時処理用のCommand</summary>
        public ReactiveCommand RcSundryExpenseNumbersButton { private set; get; } = new ReactiveCommand();
        /// <summary>
        /// Its true and false transitions drive the undo transaction. ReactivePropertySlim raises
        /// only on an actual change, so setting true while already true does not start a second
        /// transaction.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsOpenSundryExpenseNumberPopup { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Hands the panel's selected stack to code that only knows the interface.
        /// </summary>
        BaseStackEntity ISundryExpenseNumberVMObject.TargetStack => SelectedStack;

        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber1 { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber2 { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber3 { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber4 { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber5 { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();
        public ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel> RpSundryExpenseNumber6 { get; } = new ReactivePropertySlim<SundryExpenseNumberPopupItemViewModel>();

        #region Undo Redo 対応
        /// <summary>
        /// Set when the popup opens and read when it closes; they carry the transaction id and the
        /// opening view ids between the two events.
        /// </summary>
        private Guid? UndoRedoTransactionId { get; set; }
        private StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; }
        private StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; }
        #endregion

        public JigyosonsituViewModel()
        {
            var s = new RateDetailStackNodeViewModel(this.SelectedBaseStackNode);
            this.StackNodeVM = s;
            var dt = s.RpUpdateDate.Value;
            // Formats as four-digit year and two-digit month and day with the 年, 月 and 日 markers.
            this.UpdateDate = s.RpUpdateDate.Value.ToString("yyyy年MM月dd日");

            // Yields null for any other stack type, and GetRateDetails dereferences it, so this
            // panel expects a rate detail row.
            var stack = this.SelectedStack as RateDetailStackEntity;  // 選択スタック取得

            this.RateDetails = this.GetRateDetails(stack);  // 基本単価適用明細取得
            this.SundryExpenseTarget = new SundryExpenseTargetViewModel(this.SelectedBaseStackNode, stack);

            // The button only opens the popup; the undo bookkeeping runs from the property-changed
            // handler wired next.
            this.RcSundryExpenseNumbersButton.Subscribe(() => this.OnSundryExpenseNumbersButton());
            this.RpIsOpenSundryExpenseNumberPopup.PropertyChanged += this.RpIsOpenSundryExpenseNumberPopup_PropertyChanged;

            this.SetSundryExpenseExpenseNumbersItems();
        }

        private IEnumerable<RateDetailDBEntity> GetRateDetails(RateDetailStackEntity stack)
        {
            // The library is keyed by the stack's year, month, revision and category code and then
            // queried by its price code. The using block disposes it whether the query returns or
            // throws.
            using (var BasicUnitPriceRateDetailDBLibrary = new RateDetailDBLibrary(stack.BasicUnitPriceYear.Value, stack.BasicUnitPriceMonth.Value, stack.BasicUnitPriceRevision.Value, stack.BasicUnitPriceCategoryCode.Value))
            {
                try
                {
                    return BasicUnitPriceRateDetailDBLibrary.Select(stack.BasicUnitPriceCode.Value);
                }
                catch (Exception)
                {
                    // Any query failure becomes null instead of an exception, leaving RateDetails
                    // null.
                    return null;
                }
            }
        }

        /// <summary>
        /// 公害防止経費番号ボタンクリック時処理
        /// </summary>
        private void OnSundryExpenseNumbersButton()
        {
            RpIsOpenSundryExpenseNumberPopup.Value = true;
        }

        private void RpIsOpenSundryExpenseNumberPopup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ReactivePropertySlim<bool> rp)
            {
                if (rp.Value == true)
                {
                    // Undo Redo 対応
                    UndoRedoTransactionId = UndoRedo.StartTransactionMode();
                    // The view ids are captured at opening so the undo step can restore the
                    // display and selection that were current when the edit began.
                    UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                    UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
                }
                else
                {
                    // Closing ends the transaction opened above with reason
                    // SundryExpenseTargetOrNumber, recording the view type plus the before and
                    // current stack ids.
                    UndoRedo.ExitTransactionMode(UndoRedoTransactionId,
                        AddUndoStackReasonType.SundryExpenseTargetOrNumber,
                        new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                        DocumentViewType.Stack,
                        UndoRedoBeforeDisplayStackIdValue,
                        UndoRedoBeforeSelectedStackIdValue,
                        App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                        App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));   // Undo Redo 対応
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Base cleanup runs first; the members below are released only on an explicit dispose.
            base.Dispose(disposing);

            if (disposing)
            {
                // Unhooked so a later popup change no longer opens or ends transactions for this
                // panel.
                this.RpIsOpenSundryExpenseNumberPopup.PropertyChanged -= this.RpIsOpenSundryExpenseNumberPopup_PropertyChanged;
                // Disposes every target item, releasing their handlers on the rows' sundry-expense
                // flags.
                this.SundryExpenseTarget.Dispose();
                this.RcSundryExpenseNumbersButton = null;
            }
        }
    }
}
