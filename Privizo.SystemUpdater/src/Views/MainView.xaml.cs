/*
 * A window the user can move by dragging anywhere on it with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace Privizo.SystemUpdater.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this handler's event ensures.
            DragMove();
        }
    }
}
