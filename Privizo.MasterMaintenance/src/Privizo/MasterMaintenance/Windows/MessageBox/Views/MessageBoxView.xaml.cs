/*
 * Shows a modal OK-only dialog owned by the main window. Show builds it with its own view model,
 * blocks until OK closes it, and returns nothing to the caller.
 */
using Privizo.MasterMaintenance.Windows.MessageBox.ViewModels;
using System.Windows;

namespace Privizo.MasterMaintenance.Windows.MessageBox.Views
{
    /// <summary>
    /// MessageBoxView.xaml の相互作用ロジック
    /// </summary>
    public partial class MessageBoxView : Window
    {
        public MessageBoxView(string title, string message)
        {
            InitializeComponent();

            // DataContextを設定
            DataContext = new MessageBoxViewModel(title, message);

            // メインウィンドウを親指定
            Owner = App.PrivizoMasterMaintenanceMainWindow;
        }

        // OKボタンクリック時の処理
        private void OnClickOK(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// メッセージボックスの表示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public static void Show(string title, string message)
        {
            // ShowDialog blocks the caller until the window closes. The Owner set in the
            // constructor keeps the dialog above the main window, which must already exist when
            // this runs.
            new MessageBoxView(title, message).ShowDialog();
        }
    }
}
