/*
 * Creates its own view model, makes it the DataContext and hands its stack node to the PDF import
 * section. Tab changes go to a caller-supplied callback, opening the menu refreshes the
 * sub-category and candidate data, and the view model's change event closes the menu. Dispose
 * releases the popups, the event subscription and the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Uchiwake.ViewModel;

namespace Privizo.Function.PropertyPanel.Uchiwake.View
{
    public partial class UchiwakePropertyView : UserControl, IPropertyPanelView, IDisposable
    {
        private UchiwakePropetyViewModel UchiwakePropetyVM { get; set; } = new UchiwakePropetyViewModel();

        /// <summary>
        /// Starts as a no-op, so tab changes before a caller assigns one do nothing.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; } = (_) => { };

        public UchiwakePropertyView()
        {
            InitializeComponent();

            this.DataContext = UchiwakePropetyVM;

            UchiwakePropetyVM.ChangeLowerClassificationAfterEvent += ChangeLowerClassificationAfterEventHandler;
            this.PDFImportCommonView.Initialize(UchiwakePropetyVM.StackNodeVM);
        }

        public TabControl PropertyTabControl => this.PropertyTab;

        private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null-conditional call covers the callback being cleared in Dispose.
            ChangeLatestSelectedTabIndex?.Invoke(this.PropertyTab.SelectedIndex);
        }

        private void HamburgerMenu_Opened(object sender, EventArgs e)
        {
            UchiwakePropetyVM.UpdateVisibleLowerClassificationStack();
            UchiwakePropetyVM.UpdateAnotherCandidate();
        }

        private void ChangeLowerClassificationAfterEventHandler(Object handler, EventArgs e)
        {
            // Runs once a sub-category change completes, closing the menu.
            this.HamburgerMenu.IsOpen = false;
        }

        #region Disposable Support

        public void Dispose()
        {
            this.CorrectionPopupView?.Dispose();
            this.ExpenseKindAggregatePopupView?.Dispose();
            this.StackAreaPopupView?.Dispose();
            ChangeLatestSelectedTabIndex = null;

            // Unhooked before disposing so the view model no longer holds this view.
            UchiwakePropetyVM.ChangeLowerClassificationAfterEvent -= ChangeLowerClassificationAfterEventHandler;
            UchiwakePropetyVM.Dispose();
            UchiwakePropetyVM = null;
        }

        #endregion
    }
}
