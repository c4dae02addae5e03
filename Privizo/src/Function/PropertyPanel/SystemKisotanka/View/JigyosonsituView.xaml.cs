/*
 * Code-behind for the read-only business-loss panel. It creates its own JigyosonsituViewModel as
 * DataContext, hands that view model's StackNodeVM to the PDF import control, and reports tab
 * switches to the host through ChangeLatestSelectedTabIndex.
 */
using System;
using System.Windows.Controls;

using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.View
{
    /// <summary>
    /// JigyosonsituView.xaml の相互作用ロジック
    /// </summary>
    public partial class JigyosonsituView : UserControl, IPropertyPanelView
    {
        private JigyosonsituViewModel JigyosonsituVM { get; set; }
            = new JigyosonsituViewModel();

        /// <summary>
        /// Defaults to an empty lambda, so a tab change before the host assigns a callback does
        /// nothing.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; }
            = tabIndex => { };

        public JigyosonsituView()
        {
            InitializeComponent();

            DataContext = JigyosonsituVM;

            // The PDF import control is initialized only after DataContext has been set.
            PDFImportCommonView.Initialize(JigyosonsituVM.StackNodeVM);
        }

        public TabControl PropertyTabControl => PropertyTab;

        #region -- Control Event ---

        private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
            => this.ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);

        #endregion

        #region -- Public Method ---

        /// <summary>
        /// Disposes the area view, disposes and drops the view model and clears DataContext;
        /// ChangeLatestSelectedTabIndex keeps whatever value it had.
        /// </summary>
        public void Dispose()
        {
            StackAreaPopupView?.Dispose();
            JigyosonsituVM.Dispose();
            JigyosonsituVM = null;
            this.DataContext = null;
        }

        #endregion
    }
}
