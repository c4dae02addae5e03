/*
 * Code-behind for a WPF user control whose constructor only builds the layout declared in XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPrice.Views
{
    /// <summary>
    /// LoadBasicUnitPriceView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadBasicUnitPriceView : UserControl
    {
        public LoadBasicUnitPriceView()
        {
            // Named child elements are null until this call has loaded the XAML markup.
            InitializeComponent();
        }
    }
}
