/*
 * WPF code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.RegistrationPriceTableKind.Views
{
    public partial class RegistrationPriceTableKindView : UserControl
    {
        public RegistrationPriceTableKindView()
        {
            // Builds the child elements declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
