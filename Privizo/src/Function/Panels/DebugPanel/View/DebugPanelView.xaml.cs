/*
 * Checks the user data directory for the channel file when the panel loads (the Loaded handler is
 * wired in the XAML) and passes its path on only if the file exists.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Privizo.Common.Manager;
using Privizo.SQLite.Configurations;

namespace Privizo.Function.Panels.DebugPanel.View
{
    ///	<summary>
    /// Interaction logic for DebugPanelView.xaml
    /// </summary>
    public partial class DebugPanelView : UserControl
    {
        /// <summary>
        /// チャンネルファイル名。
        /// </summary>
        public const string DataTestChannelFileName = "DataTestChannel.txt";

        public DebugPanelView()
        {
            InitializeComponent();

        }
        #region Method

        /// <summary>
        /// WPF can raise Loaded more than once, so each reload checks the file again.
        /// </summary>
        private void DebugPanelView_Loaded(object sender, RoutedEventArgs e)
        {
            var slackChannel = Path.Combine(SQLiteConfiguration.InitialUserDirectory, DataTestChannelFileName);
            // A missing file is not an error; the call is just skipped.
            if (File.Exists(slackChannel))
            {
                SendSlackManager.SetSlackURLFromText(slackChannel);
            }
        }



        #endregion
    }
}
