/*
 * Code-behind for the report import view; it only loads the control defined in the XAML.
 */
namespace Privizo.MasterMaintenance.Pages.LoadReport.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// LoadReportView
    /// </summary>
    public partial class LoadReportView : System.Windows.Controls.UserControl {

        /// <summary>
        /// LoadReportView.xaml の InitializeComponent を呼び出すと、レポート読込の WPF ページが生成されます。
        /// </summary>
        public LoadReportView() {
            // Builds the visual tree from the XAML, so named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
