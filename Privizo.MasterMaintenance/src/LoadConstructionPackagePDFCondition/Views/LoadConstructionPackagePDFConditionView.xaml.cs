/*
 * WPF code-behind that does nothing beyond building this control from its XAML markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackagePDFCondition.Views {
    /// <summary>
    /// LoadConstructionPackagePDFConditionView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadConstructionPackagePDFConditionView : UserControl {
        public LoadConstructionPackagePDFConditionView() {
            // Any element named in the XAML stays null until this generated call runs.
            InitializeComponent();
        }
    }
}
