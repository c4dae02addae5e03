/*
 * Shows properties for a line of unknown type. It creates its own view model, binds it as the
 * DataContext, and gives the view model's stack node to the PDF import control. The tab control is
 * exposed so the parent panel can save and restore the selected tab. Dispose clears the tab
 * callback and disposes the view model.
 */
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.Unknown.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Unknown.View
{
    /// <summary>
    /// UnknownPropertyView.xaml の相互作用ロジック
    /// </summary>
    public partial class UnknownPropertyView : UserControl, IPropertyPanelView, IDisposable
    {
        private UnknownPropertyViewModel UnknownPropetyVM { get; set; } = new();
        /// <summary>
        /// Defaults to a no-op. Dispose sets it to null, which is why the call below uses ?.Invoke.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; } = _ => { };

        public UnknownPropertyView()
        {
            InitializeComponent();

            DataContext = UnknownPropetyVM;
            // StackNodeVM already exists at this point, because the view model's constructor
            // creates it.
            PDFImportCommonView.Initialize(UnknownPropetyVM.StackNodeVM);
        }

        public TabControl PropertyTabControl => PropertyTab;

        private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);
        }

        public void Dispose()
        {
            ChangeLatestSelectedTabIndex = null;

            UnknownPropetyVM.Dispose();
            UnknownPropetyVM = null;
        }
    }
}
