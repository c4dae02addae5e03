/*
 * WPF code-behind whose only job is loading the control's layout from its XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackageFormula.Views {
    /// <summary>
    /// LoadConstructionPackageFormulaView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadConstructionPackageFormulaView : UserControl {
        public LoadConstructionPackageFormulaView() {
            // This method is generated from the XAML, and skipping it leaves the control empty.
            InitializeComponent();
        }
    }
}
