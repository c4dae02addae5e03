/*
 * Drives the page that passes a chosen Excel file to LoadExpenseKindHierarchyModel.Load and shows
 * the resulting expense-kind tree. The year list is loaded on construction. Choosing a year fills
 * the category list, choosing a category builds the tree under ExpenseKindHierarchyRoot, and
 * picking a file sets the path. ExecuteCommand is enabled only once a year, a category, a
 * non-empty path and a prepared Excel version are all present; it then loads the file and rebuilds
 * the tree. The selection handlers are attached in the constructor and detached in the finalizer.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.LoadExpenseKindHierarchy.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindHierarchy.ViewModels
{
    /// <summary>
    /// KeepAlive from IRegionMemberLifetime starts true, so Prism keeps this instance in the region
    /// between navigations until Return clears it.
    /// </summary>
    class LoadExpenseKindHierarchyViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }
        public ReactiveCommand ReferenceExcelFileExpenseKindHierarchyCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }
        public bool KeepAlive { get; set; } = true;
        public ReactiveProperty<System.Collections.Generic.List<YearsListViewModel>> ExpenseKindYears { get; private set; } = new ReactiveProperty<System.Collections.Generic.List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedExpenseKindYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>> ExpenseKindCategories { get; private set; } = new ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedExpenseKindCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<PathListViewModel> ExpenseKindHierarchyPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        public ReactiveProperty<ExpenseKindHierarchyRootViewModel> ExpenseKindHierarchyRoot { get; private set; } = new ReactiveProperty<ExpenseKindHierarchyRootViewModel>();
        public ReactiveProperty<ExpenseKindHierarchyViewModel> SelectedExpenseKindHierarchy { get; set; } = new ReactiveProperty<ExpenseKindHierarchyViewModel>();
        public ExcelVersionViewModel<ExpenseKindHierarchyExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExpenseKindHierarchyExcelVersion>();

        /// <summary>
        /// The year list is fetched last and nothing is selected. The category list and the tree
        /// therefore stay empty until a year is chosen, which fires the handler attached just
        /// above.
        /// </summary>
        public LoadExpenseKindHierarchyViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            // ボタンの初期化
            ReferenceExcelFileExpenseKindHierarchyCommand = new ReactiveCommand();
            ReferenceExcelFileExpenseKindHierarchyCommand.Subscribe(_ => ReferenceExcelFileExpenseKindHierarchy());
            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());
            
            // 処理実行ボタンの設定
            ExecuteCommand = Observable.CombineLatest(
                SelectedExpenseKindYears.Select(x => x != null),
                SelectedExpenseKindCategory.Select(x => x != null),
                ExpenseKindHierarchyPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                ExcelVersion.RpIsPrepared.Select(x => x),
                (x, y, z, e) => x && y && z && e
            ).ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => Execute());

            // プロパティーの初期化
            SelectedExpenseKindYears.PropertyChanged += SelectedExpenseKindYears_PropertyChanged;
            SelectedExpenseKindCategory.PropertyChanged += SelectedExpenseKindCategory_PropertyChanged;

            // 予算科目の年度リストの更新
            GetExpenseKindYears();
        }

        /// <summary>
        /// Detaches the same two handlers that the constructor attached.
        /// </summary>
        ~LoadExpenseKindHierarchyViewModel()
        {
            SelectedExpenseKindYears.PropertyChanged -= SelectedExpenseKindYears_PropertyChanged;
            SelectedExpenseKindCategory.PropertyChanged -= SelectedExpenseKindCategory_PropertyChanged;
        }

        /// <summary>
        /// Changing the year rebuilds only the category list; the selected category and the tree
        /// are left as they are.
        /// </summary>
        private void SelectedExpenseKindYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 予算科目の区分リストの更新
            GetExpenseKindCategories();
        }

        /// <summary>
        /// Clearing the category empties the tree by setting the root to null rather than to an
        /// empty root.
        /// </summary>
        private void SelectedExpenseKindCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (SelectedExpenseKindCategory.Value != null)
            {
                GetExpenseKindHierarchies();
            }
            else
            {
                // 階層ルートを初期化する
                ExpenseKindHierarchyRoot.Value = null;
            }
        }

        /// <summary>
        /// 参照Excelファイル：予算科目階層を参照する
        /// </summary>
        private void ReferenceExcelFileExpenseKindHierarchy()
        {
            // コモンダイアログ
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            // The starting folder comes from the shared Excel configuration. FilterIndex is
            // 1-based, so the xlsx-only filter is shown first.
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            openFileDialog.Multiselect = false;

            // ShowDialog returns a nullable bool, and only an explicit true updates the path, so
            // cancelling keeps the previous file.
            if (openFileDialog.ShowDialog() == true)
            {
                ExpenseKindHierarchyPath.Value = new PathListViewModel(openFileDialog.FileName);
            }
        }

        private void Return()
        {
            // KeepAlive is cleared before navigating so Prism drops this view from the region
            // instead of caching it, and the next visit builds a fresh instance.
            this.KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            try
            {
                // Load receives the year, month and revision, the category key, the file path, the
                // Excel version, the management user code and the current time. An exception from
                // the load or the refresh is caught below and its message is shown; the success
                // box appears only if both finish.
                var model = new LoadExpenseKindHierarchyModel();
                model.Load(
                    SelectedExpenseKindYears.Value.Year,
                    SelectedExpenseKindYears.Value.Month, 
                    SelectedExpenseKindYears.Value.Revision,
                    SelectedExpenseKindCategory.Value.Key,
                    ExpenseKindHierarchyPath.Value.Path,
                    ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now);

                // 予算科目階層の取得
                GetExpenseKindHierarchies();

                // 正常に終了しました
                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception ex)
            {
                var model = new MessageBoxView("Privizo", ex.Message);
                model.ShowDialog();
            }
        }

        /// <summary>
        /// 予算科目の年度リストを取得する
        /// </summary>
        private void GetExpenseKindYears()
        {
            var model = new ExpenseKindModel();
            // Each entity becomes a YearsListViewModel of year, month and revision. Together these
            // identify the version that the category and hierarchy queries below are filtered by.
            ExpenseKindYears.Value = model.GetExpenseKindYears().Select(x => new YearsListViewModel(x.ExpenseKindYear, x.ExpenseKindMonth, x.ExpenseKindRevision)).ToList();
        }

        /// <summary>
        /// 予算科目の区分リストを取得する
        /// </summary>
        private void GetExpenseKindCategories()
        {
            // With no year selected, the method returns and the previous category list stays.
            if (SelectedExpenseKindYears.Value == null)
            {
                return;
            }

            var model = new ExpenseKindModel();
            var entities = model.GetExpenseKindCategories(SelectedExpenseKindYears.Value.Year, SelectedExpenseKindYears.Value.Month, SelectedExpenseKindYears.Value.Revision);
            // An empty result sets the list to null instead of an empty list.
            if (entities.Count == 0)
            {
                ExpenseKindCategories.Value = null;
            }
            else
            {
                ExpenseKindCategories.Value = entities.Select(x => new KeyValueListViewModel(x.ExpenseKindCategoryCode, x.ExpenseKindCategoryName)).ToList();
            }
        }

        /// <summary>
        /// 予算科目階層を取得する
        /// </summary>
        private void GetExpenseKindHierarchies()
        {
            var model = new ExpenseKindModel();
            // Top-level nodes are those with ParentNode 0, sorted by DisplayOrder, with each
            // subtree built by the overload below. For example, (Node 1, Parent 0), (Node 2,
            // Parent 1, order 2) and (Node 3, Parent 1, order 1) yield node 1 with children 3 then
            // 2.
            var entities = model.GetExpenseKindHierarchies(SelectedExpenseKindYears.Value.Year, SelectedExpenseKindYears.Value.Month, SelectedExpenseKindYears.Value.Revision, SelectedExpenseKindCategory.Value.Key);

            System.Collections.Generic.List<ExpenseKindHierarchyViewModel> list = new System.Collections.Generic.List<ExpenseKindHierarchyViewModel>();
            foreach (var entity in entities.Where(x => x.ParentNode == 0).OrderBy(x => x.DisplayOrder))
            {
                var viewModel = new ExpenseKindHierarchyViewModel(entity);
                viewModel.Children = GetExpenseKindHierarchies(entities, entity.Node);
                list.Add(viewModel);
            }

            // ルート要素を挿入
            var rootModel = new ExpenseKindHierarchyRootViewModel();
            // Assigning a new root object replaces the whole tree in a single property change.
            rootModel.Children = list;
            ExpenseKindHierarchyRoot.Value = rootModel;
        }
        /// <summary>
        /// The recursive step collects the entities whose ParentNode equals parentNode, ordered by
        /// DisplayOrder, and recurses with each one's Node. A node with no children gets an empty
        /// list, not null, and every call rescans the full flat list.
        /// </summary>
        private System.Collections.Generic.List<ExpenseKindHierarchyViewModel> GetExpenseKindHierarchies(System.Collections.Generic.List<ExpenseKindHierarchyDBEntity> entities, long parentNode)
        {
            System.Collections.Generic.List<ExpenseKindHierarchyViewModel> list = new System.Collections.Generic.List<ExpenseKindHierarchyViewModel>();
            foreach (var entity in entities.Where(x => x.ParentNode == parentNode).OrderBy(x => x.DisplayOrder))
            {
                var viewModel = new ExpenseKindHierarchyViewModel(entity);
                viewModel.Children = GetExpenseKindHierarchies(entities, entity.Node);
                list.Add(viewModel);
            }
            return list;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation to this view
            // instead of creating a new one.
            return true;
        }
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
