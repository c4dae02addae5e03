/*
 * The WPF application of the client (App.xaml, no StartupUri): its start and end are App.Start and
 * App.Exit, and its resources are the stack icons and tree indents that the views look up.
 */
using System.Windows;

namespace Privizo
{
    public partial class PrivizoApplication : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            App.Start(this);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            App.Exit();
            base.OnExit(e);
        }
    }
}
