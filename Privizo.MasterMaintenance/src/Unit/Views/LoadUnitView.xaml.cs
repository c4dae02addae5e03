/*
 * Code-behind for a WPF user control whose layout is declared in XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.Unit.Views
{
    public partial class LoadUnitView : UserControl
    {
        public LoadUnitView()
        {
            // Builds the XAML-declared content; without it the control shows nothing.
            InitializeComponent();
        }
    }
}
