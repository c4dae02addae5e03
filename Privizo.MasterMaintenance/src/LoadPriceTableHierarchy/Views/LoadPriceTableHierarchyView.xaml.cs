/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout and holds
 * no state.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadPriceTableHierarchy.Views
{
    /// <summary>
    /// LoadPriceTableHierarchyView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadPriceTableHierarchyView : UserControl
    {
        public LoadPriceTableHierarchyView()
        {
            // Builds the elements declared in the XAML; without this call the control would show
            // nothing.
            InitializeComponent();
        }
    }
}
