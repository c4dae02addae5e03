/*
 * Code-behind for the report template import view, adding no behaviour beyond loading its markup.
 */
namespace Privizo.MasterMaintenance.Pages.LoadReportTemplate.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// LoadReportTemplateView
    /// </summary>
    public partial class LoadReportTemplateView : System.Windows.Controls.UserControl {
        /// <summary>
        /// LoadReportTemplateView.xaml を InitializeComponent すると、WPF ページを呼び出す処理が実行される
        /// </summary>
        public LoadReportTemplateView() {
            // Loads the XAML; elements named in the markup are not available until this returns.
            this.InitializeComponent();
        }
    }
}
