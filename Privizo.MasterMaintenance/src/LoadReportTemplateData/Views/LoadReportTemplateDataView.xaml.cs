/*
 * Code-behind for a WPF user control whose constructor does nothing but build its XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadReportTemplateData.Views
{
    /// <summary>
    /// LoadReportTemplateDataView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadReportTemplateDataView : UserControl
    {
        public LoadReportTemplateDataView()
        {
            InitializeComponent();
        }
    }
}
