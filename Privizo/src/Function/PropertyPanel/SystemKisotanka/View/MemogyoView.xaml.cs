/*
 * Code-behind for the memo-line panel, whose only content is the PDF import control. It owns a
 * MemogyoViewModel as DataContext, passes its StackNodeVM to that control, and forwards the
 * selected tab index to the host.
 */
using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel;
using System;
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.View
{
    /// <summary>
    /// MemogyoView.xaml の相互作用ロジック
    /// </summary>
    public partial class MemogyoView : UserControl, IPropertyPanelView
    {
        private MemogyoViewModel MemogyoVM { get; set; }
            = new MemogyoViewModel();

        /// <summary>
        /// Starts as a no-op lambda so tab changes before the host assigns a callback are ignored.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; }
            = tabIndex => { };

        public MemogyoView()
        {
            InitializeComponent();

            DataContext = MemogyoVM;

            PDFImportCommonView.Initialize(MemogyoVM.StackNodeVM);
        }

        public TabControl PropertyTabControl => PropertyTab;

        #region -- Control Event ---

        /// <summary>
        /// Wired from the XAML SelectionChanged attribute under this exact name.
        /// </summary>
        private void PropertyTabl_SelectionChanged(object sender, SelectionChangedEventArgs e)
            => this.ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);

        #endregion

        #region -- Public Method ---

        public void Dispose()
        {
            // Clearing the callback first means tab events raised during teardown reach no host
            // code.
            this.ChangeLatestSelectedTabIndex = null;

            MemogyoVM.Dispose();
            MemogyoVM = null;

            this.DataContext = null;
        }

        #endregion
    }
}
