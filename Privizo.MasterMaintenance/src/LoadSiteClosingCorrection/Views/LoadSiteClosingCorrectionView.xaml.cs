using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Privizo.MasterMaintenance.Pages.LoadSiteClosingCorrection.Views
{
    /// <summary>
    /// LoadSiteClosingCorrectionView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadSiteClosingCorrectionView : UserControl
    {
        public LoadSiteClosingCorrectionView()
        {
            InitializeComponent();

            this.ConfirmDataGrid.AutoGeneratingColumn += AutoGeneratingColumn;
            this.ConfirmChangeDataGrid.AutoGeneratingColumn += AutoGeneratingColumn;
        }

        private static void AutoGeneratingColumn(object s, DataGridAutoGeneratingColumnEventArgs e)
        {
            // The casts need a bound column and a DataView ItemsSource, and PropertyName must name
            // a table column, because IndexOf returns -1 otherwise.
            var column = (DataGridBoundColumn)e.Column;
            var dataView = (DataView)((DataGrid)s).ItemsSource;
            var columnIndex = dataView.Table.Columns.IndexOf(e.PropertyName);
            column.Header = dataView.Table.Columns[columnIndex].Caption.Replace("_", "＿");
        }
    }
}
