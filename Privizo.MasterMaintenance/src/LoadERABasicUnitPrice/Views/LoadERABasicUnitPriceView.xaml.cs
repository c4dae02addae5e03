/*
 * WPF user control whose constructor only loads its XAML-declared layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadERABasicUnitPrice.Views
{
    public partial class LoadERABasicUnitPriceView : UserControl
    {
        public LoadERABasicUnitPriceView()
        {
            // Without this call the control renders empty.
            InitializeComponent();
        }
    }
}
