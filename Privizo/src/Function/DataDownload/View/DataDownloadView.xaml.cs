/*
 * Captures this window's state into a WindowSettings object and stores it in user settings when a
 * close goes ahead, then applies any stored one once the native window exists.
 */
namespace Privizo.Function.DataDownload.View
{
    public partial class DataDownloadView
    {
        public DataDownloadView()
        {
            this.InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            
            // A cancelled close leaves the window open, so nothing is saved.
            if (!e.Cancel)
            {
                var settings = new Privizo.Common.Windows.WindowSettings();
                settings.Save(this);
                Properties.Settings.Default.DataDownloadViewSetting = settings;
                Properties.Settings.Default.Save();
            }
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Skipped when no setting is stored.
            Properties.Settings.Default.DataDownloadViewSetting?.Load(this);
        }
    }
}
