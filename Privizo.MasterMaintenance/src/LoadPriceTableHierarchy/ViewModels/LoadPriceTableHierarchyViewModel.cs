/*
 * Drives a screen that loads a price table hierarchy from an Excel file. The user picks a target
 * year/month/revision, then an orderer category, then a standard category. Each selection's
 * PropertyChanged handler reloads the next list and clears everything below it, and the last one
 * reads the hierarchy rows and assembles them into a tree under PriceTableHierarchyRoot.
 * ExecuteCommand is enabled only when all three selections, a non-empty file path and a prepared
 * Excel version are present; it passes them to the model's Load and then rereads the tree. Return
 * goes to the main menu and lets the region discard this view.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.LoadPriceTableHierarchy.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadPriceTableHierarchy.ViewModels
{
    /// <summary>明細書階層ロード画面のビューモデル</summary>
    class LoadPriceTableHierarchyViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>地域管理</summary>
        public IRegionManager RegionManager { get; set; }
        /// <summary>Excelファイル参照コマンド</summary>
        public ReactiveCommand ReferenceExcelFilePriceTableHierarchyCommand { get; private set; }
        /// <summary>戻るコマンド</summary>
        public ReactiveCommand ReturnCommand { get; private set; }
        /// <summary>実行コマンド</summary>
        public ReactiveCommand ExecuteCommand { get; private set; }
        /// <summary>
        /// Starts true so Prism keeps this view in its region when navigating away; Return sets it
        /// false just before leaving.
        /// </summary>
        public bool KeepAlive { get; set; } = true;
        /// <summary>明細書対象年月リスト</summary>
        public ReactiveProperty<List<YearsListViewModel>> PriceTableYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        /// <summary>明細書対象年月選択結果　年月リストビューモデル</summary>
        public ReactiveProperty<YearsListViewModel> SelectedPriceTableYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        /// <summary>明細書発注者区分リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>> PriceTableOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>明細書発注者区分選択結果　キーバリューリストビューモデル</summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedPriceTableOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        /// <summary>明細書基準種別リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>> PriceTableStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>明細書基準種別選択結果　キーバリューリストビューモデル</summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedPriceTableStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        /// <summary>明細書階層ファイルパス　パスリストビューモデル</summary>
        public ReactiveProperty<PathListViewModel> PriceTableHierarchyPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        /// <summary>
        /// Root of the displayed tree; it is null until all three selections are made and the
        /// hierarchy is read, and it is reset to null whenever a selection above it changes.
        /// </summary>
        public ReactiveProperty<PriceTableHierarchyRootViewModel> PriceTableHierarchyRoot { get; private set; } = new ReactiveProperty<PriceTableHierarchyRootViewModel>();
        /// <summary>
        /// Node currently selected in the tree; it is cleared together with the root each time the
        /// tree is cleared or rebuilt.
        /// </summary>
        public ReactiveProperty<PriceTableHierarchyViewModel> SelectedPriceTableHierarchy { get; set; } = new ReactiveProperty<PriceTableHierarchyViewModel>();
        /// <summary>Excelバージョンビューモデル</summary>
        public ExcelVersionViewModel<PriceTableHierarchyExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<PriceTableHierarchyExcelVersion>();

        /// <summary>コンストラクタ</summary>
        /// <param name="regionManager">領域管理</param>
        /// <remarks>明細書階層ロード画面のビューモデルのコンストラクタ</remarks>
        public LoadPriceTableHierarchyViewModel(IRegionManager regionManager)
        {
            //// 初期。
            RegionManager = regionManager;

            //// コマンド。
            ReferenceExcelFilePriceTableHierarchyCommand = new ReactiveCommand().WithSubscribe(() => ReferenceExcelFilePriceTableHierarchy());
            ReturnCommand = new ReactiveCommand().WithSubscribe(() => Return());
            // Each of the five streams reports whether one input is ready, and CombineLatest
            // re-evaluates All whenever any of them changes. For example, choosing a file while
            // the Excel version is not yet prepared leaves the command disabled until RpIsPrepared
            // turns true.
            ExecuteCommand = new[] {
                SelectedPriceTableYears.Select(x => x != null),
                SelectedPriceTableOrdererCategory.Select(x => x != null),
                SelectedPriceTableStandardCategory.Select(x => x != null),
                PriceTableHierarchyPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                ExcelVersion.RpIsPrepared.Select(x => x)
            }.CombineLatest(x => x.All(y => y)).ToReactiveCommand(true).WithSubscribe(() => Execute());

            //// プロパティチェンジドイベント。
            SelectedPriceTableYears.PropertyChanged += SelectedPriceTableYears_PropertyChanged;
            // The handlers form a chain: a new year reloads orderer categories, a new orderer
            // category reloads standard categories, and a new standard category reloads the tree.
            SelectedPriceTableOrdererCategory.PropertyChanged += SelectedPriceTableOrdererCategory_PropertyChanged;
            SelectedPriceTableStandardCategory.PropertyChanged += SelectedPriceTableStandardCategory_PropertyChanged;

            //// 初期表示データ。
            GetPriceTableYears();
        }

        /// <summary>デストラクタ</summary>
        ~LoadPriceTableHierarchyViewModel()
        {
            //// プロパティチェンジドイベント。
            SelectedPriceTableYears.PropertyChanged -= SelectedPriceTableYears_PropertyChanged;
            SelectedPriceTableOrdererCategory.PropertyChanged -= SelectedPriceTableOrdererCategory_PropertyChanged;
            SelectedPriceTableStandardCategory.PropertyChanged -= SelectedPriceTableStandardCategory_PropertyChanged;
        }

        #region イベント
        /// <summary>選択明細書年月変更時イベント</summary>
        /// <param name="sender">イベント起動オブジェクト</param>
        /// <param name="e">プロパティチェンジドイベント引数</param>
        private void SelectedPriceTableYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Runs on every value change of the year selection; the callee clears all dependent
            // lists and selections before querying.
            GetPriceTableOrdererCategories();
        }

        /// <summary>選択明細書発注者区分変更時イベント</summary>
        /// <param name="sender">イベント起動オブジェクト</param>
        /// <param name="e">プロパティチェンジドイベント引数</param>
        private void SelectedPriceTableOrdererCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Also fires when GetPriceTableOrdererCategories resets this selection to null;
            // GetPriceTableStandardCategories then returns at its null check, so no query is made.
            GetPriceTableStandardCategories();
        }

        /// <summary>選択明細書基準種別変更時イベント</summary>
        /// <param name="sender">イベント起動オブジェクト</param>
        /// <param name="e">プロパティチェンジドイベント引数</param>
        private void SelectedPriceTableStandardCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Also fires when either upper loader resets this selection to null;
            // GetPriceTableHierarchies then stops at its null checks.
            GetPriceTableHierarchies();
        }
        #endregion

        #region 参照およびコマンド実行
        /// <summary>Excelファイル参照</summary>
        private void ReferenceExcelFilePriceTableHierarchy()
        {
            // ファイル選択ダイアログ。
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            // The starting folder comes from the shared Excel configuration instance.
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            openFileDialog.Multiselect = false;

            // ダイアログの結果。
            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only true (a file was confirmed) replaces
            // the path, so cancelling keeps the previous path.
            if (result == true)
            {
                // 結果を反映。
                this.PriceTableHierarchyPath.Value = new PathListViewModel(openFileDialog.FileName);
            }
        }

        /// <summary>戻る</summary>
        private void Return()
        {
            //// リージョンマネージャーの遷移先を設定。
            this.KeepAlive = false;
            // With KeepAlive now false, Prism removes this view from MainRegion once it is
            // navigated away from.
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>実行</summary>
        private void Execute()
        {
            try
            {
                // The selections are used without null checks; this relies on ExecuteCommand being
                // enabled only when every one of them is set. The current management user code and
                // the local time are passed along with them.
                new PriceTableHierarchyModel().Load(
                    this.SelectedPriceTableYears.Value.Year,
                    this.SelectedPriceTableYears.Value.Month,
                    this.SelectedPriceTableYears.Value.Revision,
                    this.SelectedPriceTableOrdererCategory.Value.Key,                    
                    this.SelectedPriceTableStandardCategory.Value.Key,
                    this.PriceTableHierarchyPath.Value.Path,
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now
                    );

                // Rereading with the same selections rebuilds the tree so it shows the rows just
                // loaded.
                this.GetPriceTableHierarchies();

                // メッセージ
                var view = new MessageBoxView("Privizo", "正常に終了しました");
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                // メッセージ
                var view = new MessageBoxView("Privizo", ex.Message);
                // Any exception from the load or the reload is caught here, and only its message
                // text is shown to the user.
                view.ShowDialog();
            }
            return;
        }
        #endregion

        #region 初期情報取得
        /// <summary>明細書対象年月を取得</summary>
        private void GetPriceTableYears()
        {
            PriceTableYearsModel model = new PriceTableYearsModel();
            // Each entry is built from year, month and revision. This runs only from the
            // constructor, so this class does not refresh the list later.
            this.PriceTableYears.Value = model.GetPriceTableYears().Select(x => new YearsListViewModel(x.PriceTableYear, x.PriceTableMonth, x.PriceTableRevision)).ToList();
        }

        /// <summary>明細書発注者区分を取得</summary>
        private void GetPriceTableOrdererCategories()
        {
            // 条件が満たされない場合は戻る。
            if (this.SelectedPriceTableYears.Value == null)
            {
                return;
            }

            // 画面項目初期化。
            this.PriceTableOrdererCategories.Value = null;
            // Clearing runs top to bottom. Setting a selection to null raises its PropertyChanged
            // only if it held a value, and the handler it reaches returns at its null check.
            this.SelectedPriceTableOrdererCategory.Value = null;
            this.PriceTableStandardCategories.Value = null;
            this.SelectedPriceTableStandardCategory.Value = null;
            this.PriceTableHierarchyRoot.Value = null;
            this.SelectedPriceTableHierarchy.Value = null;

            PriceTableOrdererCategoryModel model = new PriceTableOrdererCategoryModel();
            var entities = model.GetPriceTableOrdererCategories(this.SelectedPriceTableYears.Value.Year, this.SelectedPriceTableYears.Value.Month, this.SelectedPriceTableYears.Value.Revision);
            // An empty result leaves the list null, so no orderer category can be chosen and
            // nothing below it loads.
            if (entities.Count == 0)
            {
                this.PriceTableOrdererCategories.Value = null;
                return;
            }

            this.PriceTableOrdererCategories.Value = entities.Select(x => new KeyValueListViewModel(x.PriceTableOrdererCategoryCode, x.PriceTableOrdererCategoryName)).ToList();
        }

        /// <summary>明細書基準種別を取得</summary>
        private void GetPriceTableStandardCategories()
        {
            // 条件が満たされない場合は戻る。
            if (this.SelectedPriceTableYears.Value == null)
            {
                return;
            }
            if (this.SelectedPriceTableOrdererCategory.Value == null)
            {
                return;
            }

            // 画面項目初期化。
            this.PriceTableStandardCategories.Value = null;
            this.SelectedPriceTableStandardCategory.Value = null;
            this.PriceTableHierarchyRoot.Value = null;
            this.SelectedPriceTableHierarchy.Value = null;


            PriceTableStandardCategoryModel model = new PriceTableStandardCategoryModel();
            // The query is narrowed by the selected year, month and revision plus the chosen
            // orderer category key.
            var entities = model.GetPriceTableStandardCategories(
                this.SelectedPriceTableYears.Value.Year,
                this.SelectedPriceTableYears.Value.Month,
                this.SelectedPriceTableYears.Value.Revision,
                this.SelectedPriceTableOrdererCategory.Value.Key
                );

            // As with orderer categories, no rows leave the list null and the tree unloaded.
            if (entities.Count == 0)
            {
                this.PriceTableStandardCategories.Value = null;
                return;
            }

            this.PriceTableStandardCategories.Value = entities.Select(x => new KeyValueListViewModel(x.PriceTableStandardCategoryCode, x.PriceTableStandardCategoryName)).ToList();
        }

        /// <summary>明細書階層を取得</summary>
        private void GetPriceTableHierarchies()
        {
            // 条件が満たされない場合は戻る。
            if (this.SelectedPriceTableYears.Value == null)
            {
                return;
            }
            if (this.SelectedPriceTableOrdererCategory.Value == null)
            {
                return;
            }
            if (this.SelectedPriceTableStandardCategory.Value == null)
            {
                return;
            }

            // 画面項目初期化。
            this.PriceTableHierarchyRoot.Value = null;
            // The old tree and selection are dropped before the query, so a failing query leaves
            // no tree from the previous selection on screen.
            this.SelectedPriceTableHierarchy.Value = null;

            // 明細書階層エンティティモデル。
            PriceTableHierarchyModel model = new PriceTableHierarchyModel();
            // Rows come back flat, each with Node, ParentNode and DisplayOrder. Rows whose
            // ParentNode is 0 become top-level entries, and the overload below attaches their
            // descendants.
            var entities = model.GetPriceTableHierarchies(
                this.SelectedPriceTableYears.Value.Year,
                this.SelectedPriceTableYears.Value.Month,
                this.SelectedPriceTableYears.Value.Revision,
                this.SelectedPriceTableOrdererCategory.Value.Key,
                this.SelectedPriceTableStandardCategory.Value.Key
                );


            // 返却用リスト。
            var list = new List<PriceTableHierarchyViewModel>();

            // 階層構造を構築。
            foreach (var entity in entities.Where(x => x.ParentNode == 0).OrderBy(x => x.DisplayOrder))
            {
                // 返却用オブジェクト。
                var item = new PriceTableHierarchyViewModel(entity);

                // 子階層を取得
                item.Children = GetPriceTableHierarchies(entities, entity.Node);

                list.Add(item);
            }

            // 明細書根階層。
            var root = new PriceTableHierarchyRootViewModel();
            // An empty result still yields a root with an empty list rather than a null root.
            root.Children = list;

            this.PriceTableHierarchyRoot.Value = root;
        }

        /// <summary>明細書階層再帰化</summary>
        /// <param name="entities">明細書階層エンティティリスト</param>
        /// <param name="parentNode">親ノード</param>
        /// <returns>明細書階層ビューモデル</returns>
        /// <remarks>明細階層再帰化用の処理</remarks>
        private List<PriceTableHierarchyViewModel> GetPriceTableHierarchies(List<Privizo.MariaDB.DBEntities.PriceTableHierarchyDBEntity> entities, long parentNode)
        {
            // 返却用リスト。
            var list = new List<PriceTableHierarchyViewModel>();

            // Collects the rows whose ParentNode equals the given node, sorted by DisplayOrder,
            // and recurses for each one over the full list. For example, rows A (node 1, parent
            // 0), B (node 2, parent 1) and C (node 3, parent 1) give A with children B and C, each
            // having an empty Children list.
            foreach (var entity in entities.Where(x => x.ParentNode == parentNode).OrderBy(x => x.DisplayOrder))
            {
                // 返却用オブジェクト。
                var item = new PriceTableHierarchyViewModel(entity);

                // 子階層を取得
                item.Children = GetPriceTableHierarchies(entities, entity.Node);

                list.Add(item);
            }

            return list;
        }
        #endregion

        /// <summary>領域内でのナビゲーションの実行可否</summary>
        /// <param name="navigationContext">ナビゲーションコンテキスト</param>
        /// <returns>常時：true</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this existing instance whenever this view is
            // requested while it is still in the region.
            return true;
        }

        /// <summary>領域外へのナビゲーション時に発行</summary>
        /// <param name="navigationContext">ナビゲーションコンテキスト</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>領域内へのナビゲーション時に発行</summary>
        /// <param name="navigationContext">ナビゲーションコンテキスト</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
