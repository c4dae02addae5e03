/*
 * Code-behind for a WPF user control; its constructor only builds the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadReportCategory.Views
{
    /// <summary>
    /// LoadReportCategoryView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadReportCategoryView : UserControl
    {
        public LoadReportCategoryView()
        {
            InitializeComponent();
        }
    }
}
