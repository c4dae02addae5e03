/*
 * Code-behind for the login screen. Once the control is loaded it picks the initial focus. On
 * every change it copies the password box's text into the view model, because a PasswordBox's
 * Password cannot be data-bound.
 */
using System.Windows;
using System.Windows.Controls;

using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Login.ViewModels;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

using Settings = Privizo.MasterMaintenance.Properties.Settings;


namespace Privizo.MasterMaintenance.Pages.Login.Views
{
    /// <summary>
    /// ログイン画面用ビュー
    /// </summary>
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoginView()
        {
            InitializeComponent();

            // 画面が表示された後の処理
            this.Loaded += (sender, e) =>
            {
                // ユーザーIDにフォーカスを当てる
                if (string.IsNullOrEmpty(this.txtUserId.Text))
                {
                    // An empty ID box means no ID was restored, so typing starts there.
                    this.txtUserId.Focus();
                }
                else
                {
                    // The ID is already filled, so only the password is left to type.
                    this.txtUserPassword.Focus();
                }
            };
        }

        /// <summary>
        /// パスワードをビューモデルに渡す
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((LoginViewModel)DataContext).Password.Value = this.txtUserPassword.Password;
        }
    }
}
