/*
 * Hosts one input control per correction item in a stack panel and, when shown as a popup, wraps
 * the whole editing session in a single undo transaction. On load it opens the transaction and
 * records the displayed and selected stack IDs. The view model drives creating and disposing the
 * item controls through delegates that this view supplies. On unload, UpdateUndo either commits
 * the transaction with the before and after stack IDs when any item changed, or breaks it. Dispose
 * then releases the view model and the item controls, and outside a popup no transaction is
 * started or closed here.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Correction;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.Correction.View.Items;
using Privizo.Function.Popup.Correction.ViewModel;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.Popup.Correction.View
{
    public partial class CorrectionPopupView : UserControl, IDisposable
    {
        /// <summary>
        /// Setting this pushes the new value to every existing item control through the change
        /// callback, and controls created later take the current value in CreateUpperItems.
        /// </summary>
        public bool IsPopup
        {
            get { return (bool)GetValue(IsPopupProperty); }
            set { SetValue(IsPopupProperty, value); }
        }
        public static readonly DependencyProperty IsPopupProperty =
            DependencyProperty.Register(nameof(IsPopup), typeof(bool), typeof(CorrectionPopupView),
                new PropertyMetadata(false, IsPopupPropertyChangedCallback));
        private static void IsPopupPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = d as CorrectionPopupView;
            if (o == null || o.HoseiStkPnl.Children == null || o.HoseiStkPnl.Children.Count == 0 )
            {
                return;
            }
            // Only children that implement ICorrectionItemView are updated, and any other element
            // in the panel is skipped.
            foreach (var item in o.HoseiStkPnl.Children.OfType<UIElement>()
                .Where(x => x is ICorrectionItemView)
                .Select(x => x as ICorrectionItemView).ToArray()) // x: ICorrectionItemView
            {
                item.IsPopup = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// True when at least one item control reports a change, while an empty panel counts as
        /// unchanged.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                if (this.HoseiStkPnl.Children == null || this.HoseiStkPnl.Children.Count == 0)
                {
                    return false;
                }
                return this.HoseiStkPnl.Children.OfType<UIElement>()
                    .Where(x => x is ICorrectionItemView)
                    .Select(x => x as ICorrectionItemView)
                    .Any(x => x.IsChanged);
            }
        }

        /// <summary>
        /// Set on the first unload so that OnUnload does its work once, since WPF can raise
        /// Unloaded more than once for the same control.
        /// </summary>
        private bool IsUnloaded { get; set; }              
        /// <summary>
        /// Identifier returned by StartTransactionMode and handed back to ExitTransactionMode, and
        /// null when no popup transaction is pending.
        /// </summary>
        private Guid? UndoRedoTransactionId { get; set; }
        /// <summary>
        /// Display and selected stack IDs as they were when the popup loaded, which become the
        /// before side of the undo entry built in UpdateUndo.
        /// </summary>
        protected StackIdElement UndoRedoBeforeDisplayStackIdValue { get; set; }
        protected StackIdElement UndoRedoBeforeSelectedStackIdValue { get; set; }

        #region "コンストラクタ(略)"
        public CorrectionPopupView()
        {
            this.InitializeComponent();
            // The delegates are assigned before ConstructPopupView runs, so any call it makes to
            // them reaches this view, and in the designer nothing is wired.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.ViewModelObj.DisposeUpperItems = this.DispoeseUpperItems;
                this.ViewModelObj.CreateUpperItems = this.CreateUpperItems;                
                this.ViewModelObj.UpdateUndo = this.UpdateUndo;                
                this.Unloaded += (s, e) => this.OnUnload();
                this.ViewModelObj.ConstructPopupView();
            }
        }
        #endregion
        /// <summary>
        /// Handler for Loaded, which opens the transaction before any item can be edited so that
        /// every edit made in the popup collapses into one undo step.
        /// </summary>
        private void Initialized(object sender, RoutedEventArgs e)
        {
            if (this.IsPopup)
            {
                this.UndoRedoTransactionId = UndoRedo.StartTransactionMode();
                this.UndoRedoBeforeDisplayStackIdValue = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
                this.UndoRedoBeforeSelectedStackIdValue = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            }
        }
        /// <summary>
        /// Disposes each child that implements IDisposable before clearing the panel, and does
        /// nothing when the panel is already empty.
        /// </summary>
        private void DispoeseUpperItems()
        {
            if (this.HoseiStkPnl.Children.Count > 0)
            {
                foreach (var item in this.HoseiStkPnl.Children)
                {
                    (item as IDisposable)?.Dispose();
                }
                this.HoseiStkPnl.Children.Clear();
            }
        }
        private void CreateUpperItems(IEnumerable<CorrectionDetailViewModel> corrections)
        {
            var idx = 0;
            foreach (var correction in corrections)
            {
                // True only for the first correction, so with three corrections idx 0 gives true
                // and idx 1 and 2 give false.
                var notFirstFocusable = (idx == 0);
                UIElement control;
                // The control type is chosen from the runtime type of the entity, and an unmatched
                // type throws NotSupportedException after earlier controls were already added to
                // the panel.
                switch(correction.Correction)
                {
                case CorrectionConstantEntity t:
                    control = new CorrectionItemConstantView() { Correction = correction, IsPopup = this.IsPopup, IsFirstBorderFocusable = notFirstFocusable };
                    break;
                case CorrectionInputEntity t:
                    control = new CorrectionItemInputView() { Correction = correction, IsPopup = this.IsPopup, IsFirstBorderFocusable = notFirstFocusable };
                    break;
                case CorrectionSelectionEntity t:
                    control = new CorrectionItemSelectView() { Correction = correction, IsPopup = this.IsPopup, IsFirstBorderFocusable = notFirstFocusable };
                    break;
                case CorrectionInputSelectionEntity t:
                    control = new CorrectionItemInputSelectView() { Correction = correction, IsPopup = this.IsPopup, IsFirstBorderFocusable = notFirstFocusable };
                    break;
                case CorrectionTableSelectionEntity t:
                    control = new CorrectionItemTableSelectView() { Correction = correction, IsPopup = this.IsPopup, IsFirstBorderFocusable = notFirstFocusable };
                    break;
                case CorrectionSwitchEntity t:
                    control = new CorrectionItemSwitchView() { Correction = correction, IsPopup = this.IsPopup, IsFirstBorderFocusable = notFirstFocusable};
                    break;
                case CorrectionAdditionRateEntity t:
                    control = new CorrectionItemAdditionRateView() { Correction = correction, IsPopup = this.IsPopup, IsFirstBorderFocusable = notFirstFocusable };
                    break;
                default:
                    throw new NotSupportedException();
                }
                this.HoseiStkPnl.Children.Add(control);
                ++idx;
            }
        }

        private void UpdateUndo()
        {
            // With no item controls there is nothing to commit or break here, so an open
            // transaction is left for Dispose to break.
            if (this.HoseiStkPnl.Children == null || this.HoseiStkPnl.Children.Count == 0)
            {
                return;
            }
            if (this.IsPopup && this.IsChanged)
            {
                // Commits the transaction as one Correction undo step, recording the current
                // document view type, the Stack view type, and the stack IDs from before the popup
                // opened and from now.
                UndoRedo.ExitTransactionMode(
                    this.UndoRedoTransactionId, 
                    Types.AddUndoStackReasonType.Correction,
                    new UndoRedoStackView(
                        App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                        Types.DocumentViewType.Stack,
                        this.UndoRedoBeforeDisplayStackIdValue,
                        this.UndoRedoBeforeSelectedStackIdValue,
                        App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                        App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value
                        )
                    );
            }
            else if (this.IsPopup && !this.IsChanged)
            {
                // Transaction中にロールバックするとハマるので
                if (UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
                {
                    UndoRedo.BreakTransactionMode();
                }
                // Clearing the ID and the recorded stack IDs leaves no stale state behind for
                // Dispose.
                this.UndoRedoTransactionId = null;
                this.UndoRedoBeforeDisplayStackIdValue = null;
                this.UndoRedoBeforeSelectedStackIdValue = null;
            }
        }
        #region "Dispose系(略)"
        private void OnUnload()
        {
            if (this.IsUnloaded) { return; }
            this.IsUnloaded = true;

            // A non-popup instance never opened a transaction, so unloading it does no undo work
            // and does not dispose it here.
            if (!this.IsPopup) { return; }
            this.UpdateUndo();
            this.Dispose();
        }
        /// <summary>
        /// In popup mode, a transaction that is still open is broken, for example when UpdateUndo
        /// returned early on an empty panel. The two item delegates are set to null before the view
        /// model is disposed, and the item controls are disposed last.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (this.IsPopup)
                {
                    if (UndoRedo.PrivizoUndoRedoHistory.IsTransacting.Value)
                    {
                        UndoRedo.BreakTransactionMode();
                    }
                    this.UndoRedoTransactionId = null;
                    this.UndoRedoBeforeDisplayStackIdValue = null;
                    this.UndoRedoBeforeSelectedStackIdValue = null;
                }
                this.ViewModelObj.DisposeUpperItems = null;
                this.ViewModelObj.CreateUpperItems = null;
                this.ViewModelObj.Dispose();
                this.ViewModelObj = null;
                this.DispoeseUpperItems();
            }
        }
        /// <summary>
        /// OnUnload calls this right after UpdateUndo for popup instances.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion
    }
}
