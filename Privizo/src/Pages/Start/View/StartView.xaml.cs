/*
 * Provides the start page's code-behind. Once the control reaches Loaded dispatcher priority, it
 * calls the view model's Loaded. Item handlers open a notice's modal dialog or pass a recent file
 * to the view model's open command, and a config switch can open a download window.
 */
using Privizo.Pages.Start.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using System.Configuration;
using System.Windows.Threading;
using Privizo.Function.DataDownload.View;

namespace Privizo.Pages.Start.View
{
    /// <summary>
    /// StartView.xaml の相互作用ロジック
    /// </summary>
    public partial class StartView : UserControl
    {
        public StartView()
        {
            InitializeComponent();
            DispatcherOperationCallback callback = x =>
            {
                (DataContext as StartViewModel).Loaded();
                return null;
            };

            // Queuing at Loaded priority delays the call until after construction, when the
            // DataContext can be set.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, callback, this);

            // bool.Parse throws if the setting is missing or not "true" or "false". The window
            // only opens when none is already open, so creating the view again does not add a
            // second window.
            if (bool.Parse(ConfigurationManager.AppSettings["IsDataDownloadTest"]) && !Application.Current.Windows.OfType<DataDownloadView>().Any())
            {
                new DataDownloadView().Show();
            }
        }

        private void NotificationListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
                return;

            var viewModel = element.DataContext as NotificationViewModel;
            if (viewModel == null)
                return;

            // WindowClose is reset to false before each showing, because the same view model is
            // reused every time the notice is clicked.
            viewModel.WindowClose.Value = false;
            var notificationView = new NotificationView() { Owner = App.PrivizoMainWindow, DataContext = viewModel };
            notificationView.ShowDialog();
        }

        /// <summary>
        /// The XAML wires this handler to PreviewMouseLeftButtonDown, so the file opens on press.
        /// The hard casts throw if the sender or its DataContext has another type.
        /// </summary>
        private void RecentItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var control = (FrameworkElement)sender;
            var recentFileListViewItemViewModel = (RecentFileListViewItemViewModel)control.DataContext;
            (DataContext as StartViewModel).RcOpenRecentFile.Execute(recentFileListViewItemViewModel);
        }
    }
}
