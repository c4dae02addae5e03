/*
 * Code-behind for a WPF user control that adds no logic beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceHierarchy.Views
{
    /// <summary>
    /// LoadBasicUnitPriceHierarchyView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadBasicUnitPriceHierarchyView : UserControl
    {
        public LoadBasicUnitPriceHierarchyView()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
