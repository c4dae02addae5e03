/*
 * Base page view model that returns to the main menu and shows simple message dialogs. Unity fills
 * RegionManager by property injection after construction, so the ReturnCommand handler reads it
 * only when the command fires.
 */
using Microsoft.Practices.Unity;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls
{
    /// <summary>
    /// メインページ用のViewModelです。
    /// </summary>
    public class PageViewModelBase : BindableBase, IRegionMemberLifetime
    {
        #region プロパティ

        /// <summary>
        /// リージョンマネージャーを取得、設定します。
        /// </summary>
        [Dependency]
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// KeepAliveを取得、設定します。
        /// </summary>
        public bool KeepAlive { get; set; }

        #endregion

        #region コマンド

        /// <summary>
        /// 戻るボタンコマンドを取得します。
        /// </summary>
        public ReactiveCommand ReturnCommand { get; } = new ReactiveCommand();

        #endregion

        #region コンストラクター

        /// <summary>
        /// コンストラクターです。
        /// </summary>
        public PageViewModelBase()
        {
            // Navigating MainRegion to MainMenuView replaces this page. KeepAlive defaults to
            // false, so Prism removes this view from the region once it is navigated away from.
            ReturnCommand.Subscribe(() =>
            {
                // Regionにメインメニュー画面を表示します
                this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
            });
        }

        #endregion

        #region 公開処理

        /// <summary>
        /// メッセージボックスを表示します。
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void ShowMessage(string message)
        {
            // The title is always Privizo and the given message is shown as its text.
            MessageBoxView messageBoxView = new MessageBoxView("Privizo", message);
            messageBoxView.ShowDialog();
        }

        #endregion
    }
}
