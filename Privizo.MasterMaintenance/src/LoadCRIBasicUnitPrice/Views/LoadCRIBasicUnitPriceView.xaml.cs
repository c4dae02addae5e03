/*
 * WPF user control whose constructor only loads the layout declared in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadCRIBasicUnitPrice.Views
{
    /// <summary>
    /// LoadCRIBasicUnitPriceView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadCRIBasicUnitPriceView : UserControl
    {
        public LoadCRIBasicUnitPriceView()
        {
            // Without this call the control shows none of its XAML-declared content or named
            // elements.
            InitializeComponent();
        }
    }
}
