/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadStackArea.Views
{
    /// <summary>
    /// Interaction logic for LoadStackAreaView.xaml
    /// </summary>
    public partial class LoadStackAreaView : UserControl
    {
        public LoadStackAreaView()
        {
            // Builds the child controls declared in the XAML.
            InitializeComponent();
        }
    }
}
