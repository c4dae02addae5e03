/*
 * Code-behind for the classification-type screen: the constructor builds the XAML tree, then reads
 * its view model from DataContext; callers can focus the grid, and Enter in the grid commits the
 * pending edit.
 */
using Privizo.Pages.ReportStack.ClassificationType.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Pages.ReportStack.ClassificationType.View
{
    /// <summary>
    /// ReportStackClassificationTypeView.xaml の相互作用ロジック
    /// </summary>
    public partial class ReportStackClassificationTypeView : UserControl
    {
        #region Constructors

        public ReportStackClassificationTypeView()
        {
            InitializeComponent();
            // Runs after InitializeComponent so a DataContext set in XAML exists; read only once,
            // so ViewModel is null if DataContext isn't that type.
            ViewModel = DataContext as ReportStackClassificationTypeViewModel;
        }
        #endregion

        #region Properties

        // On focus control //
        internal ReportStackClassificationTypeViewModel ViewModel { get; }
        public void FocusThemedDataGrid()
        {
            CtlDataGridItemList.Focus();
        }
        #endregion

        #region Event methods

        // DataGridのキーアップイベントでデータを
        // バインディング元に通知する。
        private void CtlDataGridItemList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var dataGrid = FindName("CtlDataGridItemList") as DataGrid;
                // Commits the pending edit so the value reaches the bound item.
                dataGrid.CommitEdit();
            }
        }
        #endregion
    }
}
