/*
 * Code-behind for a WPF user control whose whole content is defined in its XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadNotification.Views
{
    /// <summary>
    /// LoadNotificationView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadNotificationView : UserControl
    {
        public LoadNotificationView()
        {
            // Loads the compiled XAML layout into this control before it can be displayed.
            InitializeComponent();
        }
    }
}
