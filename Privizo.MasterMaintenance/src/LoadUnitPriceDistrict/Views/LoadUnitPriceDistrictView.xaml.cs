/*
 * WPF user control code-behind whose constructor just builds the layout declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadUnitPriceDistrict.Views
{
    /// <summary>
    /// LoadUnitPriceDistrictView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadUnitPriceDistrictView : UserControl
    {
        public LoadUnitPriceDistrictView()
        {
            // Must run first, because elements named in the XAML stay null until it does.
            InitializeComponent();
        }
    }
}
