/*
 * WPF user-control code-behind whose constructor only loads its XAML-declared layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceMemo.Views
{
    /// <summary>
    /// LoadBasicUnitPriceMemoView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadBasicUnitPriceMemoView : UserControl
    {
        public LoadBasicUnitPriceMemoView()
        {
            // Builds the XAML-declared controls; without this call the control shows nothing.
            InitializeComponent();
        }
    }
}
