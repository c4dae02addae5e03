/*
 * Code-behind for a WPF user control whose only behavior is loading its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackageCommonTable.Views
{
    /// <summary>
    /// LoadConstructionPackageCommonTableView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadConstructionPackageCommonTableView : UserControl
    {
        public LoadConstructionPackageCommonTableView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
