/*
 * Code-behind for a WPF user control that only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

using Privizo.MasterMaintenance.Pages.LoadYardstick.Views;

namespace Privizo.MasterMaintenance.Pages.LoadYardstick.Views
{
    /// <summary>
    /// Interaction logic for LoadYardstickView.xaml
    /// </summary>
    public partial class LoadYardstickView : UserControl
    {
        public LoadYardstickView()
        {
            // Without this generated call, the XAML content is never loaded and the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
