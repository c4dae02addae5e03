/*
 * Code-behind for the main menu WPF user control; it only builds the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.MainMenu.Views
{
    /// <summary>
    /// MainMenuView.xaml の相互作用ロジック
    /// </summary>
    public partial class MainMenuView : UserControl
    {
        public MainMenuView()
        {
            InitializeComponent();
        }
    }
}
