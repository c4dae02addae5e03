/*
 * A dialog that restores its saved window placement once its window handle exists, and saves that
 * placement to user settings whenever a close is not cancelled. OK closes it with DialogResult
 * true, Cancel closes it without a result, and the reset button asks the view model to restore its
 * default settings.
 */
using System.Windows;
using Privizo.Function.Common.ViewModel;
using Privizo.Common.Windows;
using Privizo.Properties;

namespace Privizo.Function.Common.View
{
    public partial class FilterSelectView
    {
        public FilterSelectView()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // base.OnClosing has already raised Closing, so settings are written only when no
            // handler cancelled the close.
            if (!e.Cancel)
            {
                WindowSettings windowSettings = new WindowSettings();
                windowSettings.Save(this);

                Settings.Default.FilterSelectViewSetting = windowSettings;
                Settings.Default.Save();
            }
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
           
            // The setting is null when nothing has been saved yet, and then the window keeps the
            // placement given in its XAML.
            Settings.Default.FilterSelectViewSetting?.Load(this);
        }

        private void InitButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModelObj.SetDefultSetting();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog, where
            // this becomes the true result ShowDialog returns.
            DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset here, so ShowDialog returns false.
            this.Close();
        }
    }
}
