/*
 * Lets an administrator pick an Excel cycle-settings file and import it, then shows the stored
 * settings as code/name pairs. Execute passes the chosen path, the selected Excel version, the
 * management user's code and the current time to LoadRoundSettingModel. Execute is enabled only
 * when a non-empty path is set and the version control reports it is prepared. GetRoundSettings
 * runs once at construction and again after each successful import, so the list reflects the
 * store. Return clears KeepAlive before navigating back to the main menu.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadRoundSetting.ViewModels
{
    /// <summary>
    /// 周設定読込のViewModelクラスです
    /// </summary>
    internal class LoadRoundSettingViewModel : BaseViewModel
    {
        #region コマンド
        /// <summary>
        /// 周設定ファイルを参照コマンドを取得します
        /// </summary>
        public ReactiveCommand ReferenceExcelFileRoundSettingCommand { get; private set; }
        /// <summary>
        /// 戻るコマンドを取得します
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }
        /// <summary>
        /// 実行コマンドを取得します
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }
        #endregion
        #region プロパティ
        /// <summary>
        /// 周設定ファイルパス
        /// </summary>
        public ReactiveProperty<PathListViewModel> RoundSettingPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        /// <summary>
        /// 入力済みの周設定
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> RoundSettings { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>
        /// Excelバージョンコントロールを取得します
        /// </summary>
        public ExcelVersionViewModel<ExcelVersions.RoundSettingExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExcelVersions.RoundSettingExcelVersion>();
        #endregion
        #region コンストラクタ・デストラクタ

        /// <summary>
        /// LoadRoundSettingViewModelインスタンスを初期化する
        /// </summary>
        public LoadRoundSettingViewModel(IRegionManager regionManager) : base(regionManager)
        {
            // 周設定ファイルを参照コマンドの初期化
            ReferenceExcelFileRoundSettingCommand = new ReactiveCommand();
            // The command parameter is discarded; each execution opens a new file dialog.
            ReferenceExcelFileRoundSettingCommand.Subscribe( _ => ReferenceExcelFileRoundSetting());

            // 戻るコマンドの初期化
            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // 実行コマンドの初期化
            ExecuteCommand
                = RoundSettingPath
                .Select(x => x != null && !string.IsNullOrEmpty(x.Path))
                .CombineLatest(
                    ExcelVersion.RpIsPrepared.Select(x => x), 
                    (p, e) => p & e)
                .ToReactiveCommand();
            // Enablement comes from the chain above: CombineLatest emits only after both the path
            // check and RpIsPrepared have produced a value, and p & e is true only when both are,
            // e.g. a path of "a.xlsx" with the version not prepared leaves the command disabled.
            ExecuteCommand.Subscribe(_ => Execute());

            // 周設定の取得
            GetRoundSettings();

        }

        /// <summary>
        /// The finalizer body is empty, so nothing is released when the instance is collected.
        /// </summary>
        ~LoadRoundSettingViewModel()
        {
        }
        #endregion
        #region コマンドメソッド

        /// <summary>
        /// ラウンド設定ファイルを参照メソッドです
        /// </summary>
        private void ReferenceExcelFileRoundSetting()
        {
            // オープンダイアログの生成
            var open = new Microsoft.Win32.OpenFileDialog();
            open.Title = "ファイル選択";                                    // タイトル
            // Read from the ExcelConfiguration instance each time the dialog opens, so a changed
            // setting applies on the next browse.
            open.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;      // 開くダイアログの初期ディレクトリを指定します   
            // FilterIndex is 1-based, so 1 selects the first description/pattern pair in Filter,
            // the .xlsx entry.
            open.FilterIndex = 1;                                           // フィルタの文字列があるコンボボックスの初期位置を指定する値
            open.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";        // フィルタに表示する文字列をセットします
            open.Multiselect = false;                                       // 複数のファイルを選択できないようにします
            //  オープンダイアログの表示
            var rtv = open.ShowDialog();
            // ShowDialog returns a nullable bool; only true replaces the path, while false or null
            // keeps the previous path and therefore the command's enabled state.
            if (rtv == true)
            {
                // ファイルパスの設定
                RoundSettingPath.Value = new PathListViewModel(open.FileName);
            }
        }
        /// <summary>
        /// 戻るメソッドです
        /// </summary>
        private void Return()
        {
            // 画面ステータスを戻す
            KeepAlive = false;

            // メインメニューの表示
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }
        /// <summary>
        /// 実行メソッドです
        /// </summary>
        private void Execute()
        {
            // 周設定生成モデルの生成
            try
            {
                // Value.Path is non-empty here because the command is disabled otherwise; the
                // timestamp is taken at the moment of execution.
                var model = new LoadRoundSettingModel(
                    RoundSettingPath.Value.Path,
                    ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now);

                // 周設定の取得
                GetRoundSettings();

                // 処理が終了した事を報告する
                var msgBox = new MessageBoxView("Privizo", "正常に終了しました");
                // Reached only when building the model and reloading the list both finished
                // without throwing.
                msgBox.ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception from the import or the reload ends up here and only its Message is
                // shown; the selected path is kept, so the user can retry without browsing again.
                var msgBox = new MessageBoxView("Privizo", ex.Message);
                msgBox.ShowDialog();
            }

        }

        /// <summary>
        /// 周設定エンティティを取得します
        /// </summary>
        private void GetRoundSettings()
        {
            // 周設定エンティティを取得する
            var model = new RoundSettingModel();
            // An empty result sets RoundSettings to null rather than an empty list; otherwise each
            // entity becomes a code/name pair in the order Get returns them.
            var entities = model.Get();
            // 存在しなければ、Nullを設定する
            if (entities.Count() == 0)
                RoundSettings.Value = null;
            else
                RoundSettings.Value = entities.Select(x => new KeyValueListViewModel(x.RoundSettingCode, x.RoundSettingName)).ToList();
        }
        #endregion
    }
}
