/*
 * Drives a screen that loads a unit price group hierarchy from an Excel workbook into the database
 * and then shows the stored hierarchy as a tree. The user picks a year entry (year, month,
 * revision), which refreshes the category list; picking a category reads that category's hierarchy
 * rows and rebuilds the tree from them. Execute passes the selected year, category key, chosen
 * file path, Excel version, current user code and current time to
 * LoadBasicUnitPriceHierarchyModel. It awaits ReadExcel and then Load, then refreshes the tree.
 * RpContorolIsEnable is cleared while work runs, and RpMessage shows the current stage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceHierarchy.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceHierarchy.ViewModels
{
    /// <summary>
    /// Prism keeps this instance in its region while KeepAlive is true. Because IsNavigationTarget
    /// returns true, Prism reuses it on later navigation to this view, so the selections and the
    /// tree persist until Return sets KeepAlive to false.
    /// </summary>
    class LoadBasicUnitPriceHierarchyViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>リージョンマネージャ</summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>単価グループ階層マスタファイル参照コマンド</summary>
        public ReactiveCommand ReferenceExcelFileBasicUnitPriceHierarchyCommand { get; private set; }

        /// <summary>戻るコマンド</summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>実行コマンド</summary>
        public AsyncReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>常駐FLG</summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>年度リスト</summary>
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; }
            = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>選択された単価年度</summary>
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; }
            = new ReactiveProperty<YearsListViewModel>();

        /// <summary>単価カテゴリリスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; }
            = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>選択された単価カテゴリ</summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; }
            = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>単価グループ階層ファイルパス</summary>
        public ReactiveProperty<PathListViewModel> BasicUnitPriceHierarchyPath { get; private set; }
            = new ReactiveProperty<PathListViewModel>();

        /// <summary>単価グループ階層ルート</summary>
        public ReactiveProperty<BasicUnitPriceHierarchyRootViewModel> BasicUnitPriceHierarchyRoot { get; private set; }
            = new ReactiveProperty<BasicUnitPriceHierarchyRootViewModel>();

        /// <summary>選択された単価グループ階層</summary>
        public ReactiveProperty<BasicUnitPriceHierarchyViewModel> SelectedBasicUnitPriceHierarchy { get; set; }
            = new ReactiveProperty<BasicUnitPriceHierarchyViewModel>();

        /// <summary>単価グループ階層Excelバージョン</summary>
        public ExcelVersionViewModel<BasicUnitPriceHierarchyExcelVersion> ExcelVersion { get; }
            = new ExcelVersionViewModel<BasicUnitPriceHierarchyExcelVersion>();

        /// <summary>コンロトール有効状態フラグ</summary>
        public ReactivePropertySlim<bool> RpContorolIsEnable { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>表示メッセージ</summary>
        public ReactivePropertySlim<string> RpMessage { get; } = new ReactivePropertySlim<string>(string.Empty);
        
        /// <summary>キャンセルトークン要求</summary>
        private CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// The year list is fetched only here. OnNavigatedTo is empty, so a reused instance keeps
        /// the list it was built with.
        /// </summary>
        public LoadBasicUnitPriceHierarchyViewModel(IRegionManager regionManager)
        {
            // リージョンマネージャを保持
            RegionManager = regionManager;

            // 単価グループ階層マスタファイル参照
            ReferenceExcelFileBasicUnitPriceHierarchyCommand = RpContorolIsEnable.ToReactiveCommand();
            // Both commands created from RpContorolIsEnable can execute only while that flag is
            // true, so clearing the flag during a load disables browsing and returning.
            ReferenceExcelFileBasicUnitPriceHierarchyCommand.Subscribe(_ => ReferenceExcelFileBasicUnitPriceHierarchy());

            // 戻る
            ReturnCommand = RpContorolIsEnable.ToReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // 実行
            ExecuteCommand = SelectedBasicUnitPriceYears.Select(x => x != null)
                .CombineLatest(
                    SelectedBasicUnitPriceCategory.Select(x => x != null),
                    BasicUnitPriceHierarchyPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                    ExcelVersion.RpIsPrepared.Select(x => x),
                    (x, y, z, e) => x && y && z && e).ToAsyncReactiveCommand();
            // ExecuteCommand, built just above, can run only while the latest values are all true:
            // a year and a category are selected, the path is neither null nor empty, and
            // ExcelVersion.RpIsPrepared is true. As an AsyncReactiveCommand, it also stays
            // disabled until the awaited Execute finishes.
            ExecuteCommand.Subscribe(async _ => await Execute());

            // 初期処理
            // 年度の値が変更時に単価カテゴリを取得する
            SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;
            // 単価カテゴリが変更時に変更内容を取得する
            SelectedBasicUnitPriceCategory.PropertyChanged += SelectedBasicUnitPriceCategory_PropertyChanged;

            // 年度リストを取得
            GetBasicUnitPriceYears();
        }


        /// <summary>
        /// Runs only when the garbage collector finalizes the instance, and detaches the two
        /// handlers that the constructor attached.
        /// </summary>
        ~LoadBasicUnitPriceHierarchyViewModel()
        {
            // 年度の値が変更時に単価カテゴリを取得するの登録を解除する
            SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
            // 単価カテゴリが変更時に変更内容を取得するの登録を解除する
            SelectedBasicUnitPriceCategory.PropertyChanged -= SelectedBasicUnitPriceCategory_PropertyChanged;
        }

        /// <summary>年度変更内容表示</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 単価カテゴリを取得
            GetBasicUnitPriceCategories();
        }

        /// <summary>単価カテゴリ変更内容表示</summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private async void SelectedBasicUnitPriceCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every PropertyChanged of the selected category without checking the property
            // name. A null selection clears the tree instead of querying the database.
            if (SelectedBasicUnitPriceCategory.Value != null)
            {
                // コンロトール有効状態フラグをFalseを更新
                RpContorolIsEnable.Value = false;
                // 表示メッセージを"□確認データ取得中..."をセットする
                RpMessage.Value = "□確認データ取得中...";

                // The handler is async void, so any exception from the tree load must be caught
                // here. The error is shown in a message box instead of escaping the event.
                try
                {
                    await GetBasicUnitPriceHierarchies();
                }
                catch (Exception ex)
                {
                    // メッセージボックス表示
                    var messageBox = new MessageBoxView("Privizo", ex.Message);
                    messageBox.ShowDialog();
                }

                // Reached after both success and a handled error, so the message is cleared and
                // the controls are re-enabled either way.
                RpMessage.Value = "";
                RpContorolIsEnable.Value = true;
            }
            else
            {
                // Setting the root to null empties the tree while no category is selected.
                BasicUnitPriceHierarchyRoot.Value = null;
            }
        }

        /// <summary>単価グループ階層ファイル参照ダイアログを開く</summary>
        private void ReferenceExcelFileBasicUnitPriceHierarchy()
        {
            // Opens the chooser in the configured initial directory with the .xlsx filter
            // preselected (FilterIndex is 1-based) and allows only a single file to be chosen.
            var ofDialog = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };
            bool? result = ofDialog.ShowDialog();

            // ShowDialog returns a nullable bool, and only true replaces the path, so cancelling
            // keeps the previously chosen file.
            if (result == true)
            {
                // A new path makes ExecuteCommand re-evaluate whether it can run, through the path
                // condition combined in the constructor.
                BasicUnitPriceHierarchyPath.Value = new PathListViewModel(ofDialog.FileName);
            }
        }

        /// <summary>戻る</summary>
        private void Return()
        {
            // キャンセルの要求をする
            CancellationTokenSource.Cancel();

            // 本画面の常駐フラグをFalseに更新
            KeepAlive = false;
            // メインメニュー画面に遷移する
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>実行</summary>
        private async Task Execute()
        {
            // コンロトール有効状態フラグをFalseを更新
            RpContorolIsEnable.Value = false;

            // キャンセルの要求をする
            CancellationTokenSource.Cancel();
            // インスタンスを破棄する
            CancellationTokenSource.Dispose();
            // インスタンスを生成する
            CancellationTokenSource = new CancellationTokenSource();



            // The source is cancelled, disposed and replaced just above, so the token taken here
            // is not cancelled even if Return cancelled the previous source earlier.
            var token = CancellationTokenSource.Token;

            // Everything from building the model to the success message runs in one try block. An
            // exception thrown at any stage goes to the catch below, and the later stages are
            // skipped.
            try
            {
                // 単価グループ階層読み込みMdelを作成
                var model = new LoadBasicUnitPriceHierarchyModel(SelectedBasicUnitPriceYears.Value.Year
                                                                , SelectedBasicUnitPriceYears.Value.Month
                                                                , SelectedBasicUnitPriceYears.Value.Revision
                                                                , SelectedBasicUnitPriceCategory.Value.Key
                                                                , BasicUnitPriceHierarchyPath.Value.Path
                                                                , ExcelVersion.GetVersion()
                                                                , DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
                                                                , DateTime.Now);

                // Excel読み込み
                RpMessage.Value = "○Excel読み込み中...";
                // The workbook is read first and stored afterwards, and both steps receive the
                // same token.
                await model.ReadExcel(token);
                // データベース登録
                RpMessage.Value = "△データベース登録中...";
                await model.Load(token);
                // 確認データ取得
                RpMessage.Value = "□確認データ取得中...";
                // The tree is rebuilt from the database after loading, so it shows what was
                // stored. This call does not take the token.
                await GetBasicUnitPriceHierarchies();

                // コンロトール有効状態フラグをTrueを更新
                RpMessage.Value = "";
                // The controls are re-enabled and the message is cleared before the success box is
                // shown.
                RpContorolIsEnable.Value = true;

                // メッセージボックス表示
                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception ex)
            {
                // メッセージボックス表示
                var messageBox = new MessageBoxView("Privizo", ex.Message);
                // The exception's message is shown as is. The controls are then re-enabled and the
                // message cleared, while the year, category and path stay selected for another
                // attempt.
                messageBox.ShowDialog();

                // コンロトール有効状態フラグをTrueを更新
                RpContorolIsEnable.Value = true;
                RpMessage.Value = string.Empty;
            }
        }

        /// <summary>単価年度情報取得</summary>
        private void GetBasicUnitPriceYears()
        {
            // 単価年度モデルを作成する
            var basicUnitPriceModel = new BasicUnitPriceModel();
            // 単価年度一覧を取得する
            var basicUnitPriceYears = basicUnitPriceModel.GetBasicUnitPriceYears();
            // 単価年度一覧をViewModelに変換して、ReactivePropertyにセットする
            BasicUnitPriceYears.Value = basicUnitPriceYears.Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision)).ToList();
        }

        /// <summary>単価カテゴリ</summary>
        private void GetBasicUnitPriceCategories()
        {
            // 単位グループ階層年度ViewModelが未選択の場合は処理を終了する
            if (SelectedBasicUnitPriceYears.Value == null)
            {
                // Without a selected year, the previous category list is left in place.
                return;
            }

            // 単価モデルを作成する
            var basicUnitPriceModel = new BasicUnitPriceModel();
            // 単価カテゴリ一覧を取得する
            var basicUnitPriceCategories = basicUnitPriceModel.GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year
                                                                                          , SelectedBasicUnitPriceYears.Value.Month
                                                                                          , SelectedBasicUnitPriceYears.Value.Revision);
            // 単価カテゴリ一覧が0件の場合はNULLを設定する
            if (basicUnitPriceCategories.Count == 0)
            {
                // An empty result sets the list to null rather than to an empty list.
                BasicUnitPriceCategories.Value = null;
                return;
            }




            // 単価カテゴリ一覧をViewModelに変換して、ReactivePropertyにセットする
            BasicUnitPriceCategories.Value = basicUnitPriceCategories.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
        }

        /// <summary>単価グループ階層取得</summary>
        private Task GetBasicUnitPriceHierarchies()
        {
            // The query and the tree building run on a thread-pool thread. Because the selections
            // are read when the task runs, the tree reflects the year and category current at that
            // time. The finished root is assigned in one step, which replaces the whole tree at
            // once.
            return Task.Run(() =>
            {
                // 単価モデルを作成する
                var basicUnitPriceModel = new BasicUnitPriceModel();
                // 単価グループ階層一覧を取得する
                var entities = basicUnitPriceModel.GetBasicUnitPriceHierarchies(SelectedBasicUnitPriceYears.Value.Year
                                                                              , SelectedBasicUnitPriceYears.Value.Month
                                                                              , SelectedBasicUnitPriceYears.Value.Revision
                                                                              , SelectedBasicUnitPriceCategory.Value.Key);

                // 単価グループ階層ViewModelリストを作成する
                var basicHierarchies = new List<BasicUnitPriceHierarchyViewModel>();

                // 親ノードが0の単価グループ階層をViewModelに変換してリストに設定する
                foreach (var entity in entities.Where(x => x.ParentNode == 0).OrderBy(x => x.DisplayOrder))
                {
                    // Roots are entities with ParentNode 0, sorted by DisplayOrder, and each
                    // root's children come from the recursive overload below. For example, rows
                    // Node 1 (parent 0), Node 2 (parent 1, order 2) and Node 3 (parent 1, order 1)
                    // give one root, 1, with children 3 then 2.
                    var viewModel = new BasicUnitPriceHierarchyViewModel(entity);
                    viewModel.Children = GetBasicUnitPriceHierarchies(entities, entity.Node);

                    // 単価グループ階層ViewModelリストに追加する
                    basicHierarchies.Add(viewModel);
                }

                // 単価グループ階層ルートViewModelを作成してセットする
                var root = new BasicUnitPriceHierarchyRootViewModel();
                // Rows whose parent chain never reaches 0 are never visited by the walk, so they
                // do not appear in the tree.
                root.Children = basicHierarchies;
                BasicUnitPriceHierarchyRoot.Value = root;
            });
        }

        /// <summary>単価グループ階層ViewModelをリスト作成</summary>
        private List<BasicUnitPriceHierarchyViewModel> GetBasicUnitPriceHierarchies(List<BasicUnitPriceHierarchyDBEntity> entities, long parentNode)
        {
            // 単価グループ階層ViewModelリストを作成する
            var basicHierarchies = new List<BasicUnitPriceHierarchyViewModel>();

            // 親ノードが指定ノードの単価グループ階層をViewModelに変換してリストに設定する
            foreach (var entity in entities.Where(x => x.ParentNode == parentNode).OrderBy(x => x.DisplayOrder))
            {
                // Each call filters the whole flat list for rows whose ParentNode equals the given
                // node and recurses on each match, so the recursion goes as deep as the hierarchy.
                var viewModel = new BasicUnitPriceHierarchyViewModel(entity);
                viewModel.Children = GetBasicUnitPriceHierarchies(entities, entity.Node);

                // 単価グループ階層ViewModelリストに追加する
                basicHierarchies.Add(viewModel);
            }

            // A node with no matching rows gets an empty list as its Children, not null.
            return basicHierarchies;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation request to this
            // view instead of creating a new one.
            return true;
        }

        /// <summary>
        /// Leaving and arriving do no work. State changes only through the commands and the
        /// selection handlers.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }
    }
}
