/*
 * Shows a modal yes/no dialog owned by the main window. Each button records the answer in
 * MessageBoxResult, sets DialogResult and closes the window. The static Show returns nothing, so a
 * caller who needs the answer creates the window, calls ShowDialog, then reads the property.
 */
using Privizo.MasterMaintenance.Windows.MessageBox.ViewModels;
using System.Windows;
namespace Privizo.MasterMaintenance.Windows.MessageBox.Views
{
    /// <summary>
    /// YesNoMessageBoxView.xaml の相互作用ロジック
    /// </summary>
    public partial class YesNoMessageBoxView : Window
    {
        /// <summary>
        /// Stays MessageBoxResult.None, the enum default, if the window is closed without pressing
        /// either button.
        /// </summary>
        public MessageBoxResult MessageBoxResult { get; private set; }
        
        public YesNoMessageBoxView(string title, string message)
        {
            InitializeComponent();

            // DataContextを設定
            DataContext = new YesNoMessageBoxViewModel(title, message);

            // メインウィンドウを親指定
            Owner = App.PrivizoMasterMaintenanceMainWindow;
        }

        // はいボタンクリック時の処理
        private void OnClickYes(object sender, RoutedEventArgs e)
        {
            MessageBoxResult = MessageBoxResult.Yes;
            // WPF lets DialogResult be set only on a window opened with ShowDialog and throws
            // otherwise, so these handlers need the window shown modally.
            DialogResult = true;
            Close();
        }
        
        private void OnClickNo(object sender, RoutedEventArgs e)
        {
            MessageBoxResult = MessageBoxResult.No;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// メッセージボックスの表示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        public static void Show(string title, string message)
        {
            new YesNoMessageBoxView(title, message).ShowDialog();
        }
    }
}
