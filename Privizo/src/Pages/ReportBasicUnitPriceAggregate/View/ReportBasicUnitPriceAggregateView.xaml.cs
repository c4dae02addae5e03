/*
 * Gives each screen instance its own view model as the data context, and commits the grid's
 * pending edit whenever Enter is released inside it.
 */
using ActiproSoftware.Windows.Controls.DataGrid;
using ActiproSoftware.Windows.Controls.DataGrid.Columns;
using NLog;
using Privizo.Pages.ReportBasicUnitPriceAggregate.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Pages.ReportBasicUnitPriceAggregate.View
{
    public partial class ReportBasicUnitPriceAggregateView : UserControl
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReportBasicUnitPriceAggregateView()
        {
            InitializeComponent();
            DataContext = new ReportBasicUnitPriceAggregateViewModel();
        }
        #endregion

        #region
        /// <summary>
        /// Wired in the XAML to the grid's PreviewKeyUp, so it runs on the tunnelling pass.
        /// </summary>
        private void CtlDataGridItemList_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Key.Return and Key.Enter are the same WPF key value; other keys leave the edit open.
            if (e.Key == Key.Return)
            {
                //DataGridで入力増を保存するのに必要
                (FindName("CtlDataGridItemList") as DataGrid).CommitEdit();
            }
        }
        #endregion
    }
}
