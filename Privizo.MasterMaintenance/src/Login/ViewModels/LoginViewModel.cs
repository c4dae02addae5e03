/*
 * Backs the login screen. The user ID and password properties decide whether the login command is
 * enabled. Running the command checks the credentials through LoginModel, then saves or clears the
 * remembered user ID in application settings and moves the main region to the main menu. If the
 * check fails or throws, a modal message box is shown and the screen stays as it is. The
 * constructor reads the remembered ID back, so the save checkbox starts checked exactly when an ID
 * was stored.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;

using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

using Settings = Privizo.MasterMaintenance.Properties.Settings;


namespace Privizo.MasterMaintenance.Pages.Login.ViewModels
{
    /// <summary>
    /// ログイン画面用ビューモデルクラス
    /// </summary>
    class LoginViewModel
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        public ReactiveProperty<string> ManagementUserId { get; private set; } = new ReactiveProperty<string>();

        /// <summary>
        /// パスワード
        /// </summary>
        public ReactiveProperty<string> Password { get; private set; } = new ReactiveProperty<string>();

        /// <summary>
        /// ユーザーIDを保存するかどうか
        /// </summary>
        public ReactiveProperty<bool> IsSaveUserId { get; private set; } = new ReactiveProperty<bool>();

        /// <summary>
        /// ログインコマンド
        /// </summary>
        public ReactiveCommand LoginCommand { get; private set; }

        /// <summary>
        /// リージョンマネージャ
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager">リージョンマネージャ</param>
            public LoginViewModel(IRegionManager regionManager)
        {
            // Kept for Login, which uses it to navigate after a successful check.
            this.RegionManager = regionManager;

            // ログインコマンドの作成
            this.LoginCommand = this.ManagementUserId
                .Select(x => !string.IsNullOrWhiteSpace(x))
                .CombineLatest(
                    this.Password.Select(x => !string.IsNullOrWhiteSpace(x)),
                    (x, y) => x && y)
                .ToReactiveCommand(true);

            // ログインコマンドの処理をバインド
            this.LoginCommand.Subscribe(this.Login);

            // ログインユーザーIDの設定
            this.ManagementUserId.Value = Settings.Default.LoginUserId;

            // ユーザーID保持
            this.IsSaveUserId.Value = !string.IsNullOrEmpty(this.ManagementUserId.Value);
        }

        /// <summary>
        /// ログイン処理
        /// </summary>
        private void Login()
        {
            LoginModel loginModel = new LoginModel();

            try
            {
                if (loginModel.CanLogin(this.ManagementUserId.Value, this.Password.Value))
                {
                    if (this.IsSaveUserId.Value)
                    {
                        Settings.Default.LoginUserId = this.ManagementUserId.Value;
                    }
                    else
                    {
                        // Clearing the stored value means the next start shows an empty ID and an
                        // unchecked box, because the constructor derives IsSaveUserId from it.
                        Settings.Default.LoginUserId = null;
                    }
                    // Writes the change to the settings store. Without this call the new value
                    // would last only for the current run.
                    Settings.Default.Save();

                    // 正常の場合、メインメニュー画面に遷移
                    this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
                }
                else
                {
                    // エラーとして、ダイアログメッセージを表示
                    MessageBoxView view = new MessageBoxView("Privizo", "ユーザーIDかパスワードに誤りがあります");
                    view.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // エラーとして、ダイアログメッセージを表示
                MessageBoxView view = new MessageBoxView("Privizo", $"ログイン時にエラーが発生しました。{Environment.NewLine}" + ex.Message);
                // Catches exceptions from the check, the settings save or the navigation request,
                // and shows the message on a new line under a fixed prefix.
                view.ShowDialog();
            }
        }
    }
}
