/*
 * Code-behind for the miscellaneous-expenses panel. It owns a SyozappiViewModel as DataContext and
 * passes its StackNodeVM to the PDF import control. It forwards binding updates on a
 * ContentControl to the view model and reports tab switches to the host. Disposal also tears down
 * the two popup views embedded in the panel.
 */
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using w = ActiproSoftware.Windows.Controls.Editors;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.View
{
    /// <summary>
    /// SyozappiView.xaml の相互作用ロジック
    /// </summary>
    public partial class SyozappiView : UserControl, IPropertyPanelView
    {
        private SyozappiViewModel SyozappiVM { get; set; }
            = new SyozappiViewModel();

        /// <summary>
        /// Starts as a no-op lambda so tab changes before the host assigns a callback do nothing.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; }
            = tabIndex => { };

        public SyozappiView()
        {
            InitializeComponent();

            DataContext = SyozappiVM;

            PDFImportCommonView.Initialize(SyozappiVM.StackNodeVM);
        }

        public TabControl PropertyTabControl => PropertyTab;

        #region -- Control Event ---

        /// <summary>
        /// Fires when a binding target on the XAML ContentControl updates. The as-cast yields null
        /// once Dispose has cleared DataContext, so late updates are skipped.
        /// </summary>
        private void TagNumberControl_TargetUpdated(object sender, DataTransferEventArgs e)
            => (DataContext as SyozappiViewModel)?.OnChangedSundryExpenseNumber();

        private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
            => this.ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);

        #endregion
        #region -- Public Method ---

        protected virtual void Dispose(bool disposing)
        {
            // The popup views are cast directly to IDisposable, so each must implement it; the
            // null-conditional only skips a null field.
            if (disposing)
            {
                ((IDisposable)this.ExpenseKindAggregatePopupView)?.Dispose();

                ((IDisposable)this.StackAreaPopupView)?.Dispose();

                this.ChangeLatestSelectedTabIndex = null;

                SyozappiVM.Dispose();
                SyozappiVM = null;

                this.DataContext = null;
            }
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// The public Dispose always passes true, so the whole cleanup branch runs.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
