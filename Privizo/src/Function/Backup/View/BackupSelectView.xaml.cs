/*
 * A modal dialog for picking a saved backup: Show opens it owned by the main window and returns
 * the chosen item's original path, backup path and reason, or three nulls otherwise. The window's
 * placement is restored from application settings once its handle exists, and stored again on
 * every close that is not cancelled.
 */
using Privizo.Function.Backup.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.Backup.View
{
    /// <summary>
    /// BackupSelectView.xaml の相互作用ロジック
    /// </summary>
    public partial class BackupSelectView : Window
    {
        public BackupSelectView()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Placement is saved only when no handler vetoed the close, so a cancelled close
            // leaves the stored setting unchanged.
            if (!e.Cancel)
            {
                var ws = new Privizo.Common.Windows.WindowSettings();
                ws.Save(this);

                Properties.Settings.Default.BackupSelectViewSetting = ws;
                Properties.Settings.Default.Save();
            }
        }


        /// <summary>
        /// At this point the native handle exists, so the stored placement applies before first
        /// display; with no stored setting nothing is loaded.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            Properties.Settings.Default.BackupSelectViewSetting?.Load(this);
        }


        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var winform = sender as FrameworkElement;
            // The construction column takes the width left by the update column, e.g. a 500-wide
            // list with a 120-wide update column gives 380.
            this.constructionColumn.Width = winform.ActualWidth - this.updateColumn.ActualWidth;
        }

        /// <param name="filePath">バックアップ対象の元ファイルパス</param>
        /// <param name="backupFilePath">バックアップファイルのフルパス。Nullはキャンセル</param>
        /// <param name="backupReason">バックアップした理由</param>
        public static (string filePath,
            string backupFilePath,
            string backupReason) Show()
        {
            var win = new BackupSelectView()
            {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow
            };

            var result = win.ShowDialog();
            // Only the OK button sets DialogResult to true, and OK with no selection still yields
            // nulls.
            if (result == true && win.ViewModelObj.RpSelectedBackupFile.Value != null)
            {
                var item = win.ViewModelObj.RpSelectedBackupFile.Value;
                return (item.RpFilePath.Value, item.RpBackupFilePath.Value, item.RpBackupReason.Value);
            }
            else
            {
                return (null, null, null);
            }
        }
    }
}
