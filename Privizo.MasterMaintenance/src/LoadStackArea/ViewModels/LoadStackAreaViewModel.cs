/*
 * A screen model that loads stack-area hierarchy data from an Excel file and shows the result as a
 * tree, driven by the user in a fixed order. At construction the year/month/revision list is
 * filled. Choosing one of those entries reloads the orderer categories through a PropertyChanged
 * handler. Choosing a category rebuilds the hierarchy tree, and clearing it empties the tree.
 * ExecuteCommand is enabled only once a year entry, a category, a non-empty file path and a
 * prepared Excel version are all present. Running it passes these values to LoadStackAreaModel and
 * then re-reads the tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using System.Reactive.Linq;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.LoadStackAreaHierarchy.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadStackArea.ViewModels
{
    /// <summary>
    ///  年度リスト：StackAreaRevision                       -> ReactiveProperty<List<YearsListViewModel>>
    ///  年度リスト：StackAreaYear, StackAreaMonth, VersionNo-> ReactiveProperty<YearsListViewModel>
    ///  年度リスト：年度, 月度, RevNo                       -> ReactiveProperty<string> 
    ///  計算方法：StackAreaOrdererCategory                  -> ReactiveProperty<List<KeyValueListViewModel>>
    ///  計算方法：StackAreaOrdererCode, StackAreaOrdererName-> ReactiveProperty<KeyValueListViewModel>
    ///  KVPai：Key, Value                                   -> ReactiveProperty<KeyValueListViewModel>
    ///  エクセルバージョン                                  -> ExcelVersionType
    ///  リソースファイルパス                                -> ReactiveProperty<string>
    ///  
    ///   Step1:年度リストの Itemを　StackAreaYear, StackAreaMonth, VersionNo　とする
    ///   Step2:計算方法のリストを表示
    ///   Step3:リソースファイルパスを入力
    ///   Step4:エクセルバージョンを選択
    ///   Step5:リソースファイルから StackAreaHierarchyを作成
    /// </summary>
    internal class LoadStackAreaViewModel : BaseViewModel
    {
        /// <summary>
        /// Opens the file picker and stores the chosen path in StackAreaHierarchyPath.
        /// </summary>
        public ReactiveCommand ReferenceExcelFileStackAreaHierarchyCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// Years, Month, Revision
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> StackAreaYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        /// <summary>
        /// A change here triggers a category reload through SelectedStackAreaYears_PropertyChanged,
        /// which the constructor registers.
        /// </summary>
        public ReactiveProperty<YearsListViewModel> SelectedStackAreaYears{ get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// Key, Value
        /// Key = StackAreaOrdererCategoryCode
        /// Value = StackAreaOrdererCategoryName
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> StackAreaOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>
        /// A non-null value rebuilds StackAreaHierarchyRoot, and null clears it, through the
        /// handler registered in the constructor.
        /// </summary>
        public ReactiveProperty<KeyValueListViewModel> SelectedStackAreaOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// RpIsPrepared gates ExecuteCommand, and GetVersion supplies the version value passed to
        /// the load.
        /// </summary>
        public ExcelVersionViewModel<StackAreaExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<StackAreaExcelVersion>();

        /// <summary>
        /// EXCELファイルパス
        /// </summary>
        public ReactiveProperty<PathListViewModel> StackAreaHierarchyPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// Replaced as a whole object on each refresh, so the tree is never edited in place.
        /// </summary>
        public ReactiveProperty<StackAreaHierarchyRootViewModel> StackAreaHierarchyRoot { get; private set; } = new ReactiveProperty<StackAreaHierarchyRootViewModel>();

        /// <summary>
        /// Settable from outside, and not read anywhere in this class.
        /// </summary>
        public ReactiveProperty<StackAreaHierarchyViewModel> SelectedStackAreaHierarchy { get; set; } = new ReactiveProperty<StackAreaHierarchyViewModel>();

        public LoadStackAreaViewModel(IRegionManager regionManager) : base(regionManager)
        {
            ReferenceExcelFileStackAreaHierarchyCommand = new ReactiveCommand();
            ReferenceExcelFileStackAreaHierarchyCommand.Subscribe(_ => ReferenceExcelFileStackAreaHierarchy());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // CombineLatest recomputes the enabled state whenever any of the four inputs changes.
            // The command stays disabled until all are true, so a path of "" or a null selection
            // keeps Execute unreachable.
            ExecuteCommand = SelectedStackAreaYears.Select(x => x != null)
                .CombineLatest(SelectedStackAreaOrdererCategory.Select(x => x != null)
                , StackAreaHierarchyPath.Select(x => x != null && string.IsNullOrEmpty(x.Path) == false)
                , ExcelVersion.RpIsPrepared.Select(x => x)
                , (x, y, z, e) => x && y && z && e)
                .ToReactiveCommand();
            // Execute reads the selections without null checks and relies on this enabled state
            // having been true.
            ExecuteCommand.Subscribe(_ => Execute());

            // Add Event Handller
            SelectedStackAreaYears.PropertyChanged += SelectedStackAreaYears_PropertyChanged;
            // Registered before GetStackAreaYears runs, so later selection changes are observed.
            SelectedStackAreaOrdererCategory.PropertyChanged += SelectedStackAreaOrdererCategory_PropertyChanged;

            // Event
            GetStackAreaYears();
        }

        /// <summary>
        /// Detaches the two handlers, but only when the object is finalized.
        /// </summary>
        ~LoadStackAreaViewModel()
        {
            // Remove Event Handller
            SelectedStackAreaYears.PropertyChanged -= SelectedStackAreaYears_PropertyChanged;
            SelectedStackAreaOrdererCategory.PropertyChanged -= SelectedStackAreaOrdererCategory_PropertyChanged;
        }

        private void SelectedStackAreaYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change notification reloads the categories, and the method itself returns early
            // when the selection is null.
            GetStackAreaOrdererCategories();
        }

        /// <summary>
        /// A non-null category reloads the tree and returns, while a null category leaves
        /// StackAreaHierarchyRoot null.
        /// </summary>
        private void SelectedStackAreaOrdererCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // StackAreaHierarchyRoot
            if (SelectedStackAreaOrdererCategory.Value != null) { GetStackAreaHierarchies(); return; }
            StackAreaHierarchyRoot.Value = null;
        }

        /// <summary>
        /// Stackエリア参照ファイルを指定する。
        /// ファイルはXLSXのみ指定する。
        /// </summary>
        private void ReferenceExcelFileStackAreaHierarchy()
        {
            // FilterIndex is 1-based, so the xlsx filter is shown first and "All Files" second.
            var openFileDialog = new OpenFileDialog()
            {
                Title = @"ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = @"Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false,
            };

            // ShowDialog returns bool?, so a cancelled or closed dialog leaves the previous path
            // unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                StackAreaHierarchyPath.Value = new PathListViewModel(openFileDialog.FileName);
            }
        }

        private void Return()
        {
            // Cleared before navigation so this view is not kept alive after returning to the main
            // menu.
            KeepAlive = false;
            RegionManager.RequestNavigate(@"MainRegion", @"MainMenuView");
        }

        /// <summary>
        /// EXCELバージョンのload処理ファイルを実行する。
        /// </summary>
        private void Execute()
        {
            // Any exception from the load or the refresh is shown as its message text and not
            // rethrown.
            try
            {
                // StackAreaHierarchyRootを作成
                var load = new LoadStackAreaModel(
                    SelectedStackAreaYears.Value.Year
                    , SelectedStackAreaYears.Value.Month
                    , SelectedStackAreaYears.Value.Revision
                    , SelectedStackAreaOrdererCategory.Value.Key
                    , StackAreaHierarchyPath.Value.Path
                    , ExcelVersion.GetVersion()
                    , DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
                );

                // Runs the load before the refresh below, so the tree shows the newly loaded data.
                load.Execute();

                // StackAreaHierarchyRootを更新
                GetStackAreaHierarchies();

                // Shown only when both the load and the refresh finish without throwing.
                var view = new MessageBoxView(@"Privizo", @"正常に終了しました");
                view.ShowDialog();
            }
            catch (Exception ex)
            {
                var view = new MessageBoxView(@"Privizo", ex.Message);
                view.ShowDialog();
            }
        }

        /// <summary>
        /// Stackリージョンエクセルファイルの年度の一覧を取得する。
        /// </summary>
        private void GetStackAreaYears()
        {
            // Each returned record becomes one list entry holding its year, month and revision.
            var stackAreaYears = new StackAreaYearsModel().Select();
            StackAreaYears.Value = stackAreaYears.Select(x => new YearsListViewModel(x.StackAreaYear, x.StackAreaMonth, x.StackAreaRevision)).ToList();
        }

        /// <summary>
        /// Stackリージョンエクセルファイルの計算方法の一覧を取得する。
        /// </summary>
        private void GetStackAreaOrdererCategories()
        {
            // Nothing is queried until a year entry is selected.
            if (SelectedStackAreaYears.Value == null) return;
            var stackAreaOrdererCategories = new StackAreaOrdererCategoryModel().Select(SelectedStackAreaYears.Value.Year, SelectedStackAreaYears.Value.Month, SelectedStackAreaYears.Value.Revision);
            // An empty result sets the list to null rather than to an empty list.
            if (stackAreaOrdererCategories.Count() == 0) { StackAreaOrdererCategories.Value = null; return; }

            StackAreaOrdererCategories.Value = stackAreaOrdererCategories.Select(x => new KeyValueListViewModel(x.StackAreaOrdererCategoryCode, x.StackAreaOrdererCategoryName)).ToList();
        }

        private void GetStackAreaHierarchies()
        {
            // Queries all nodes for the selected year, month, revision and category key in one
            // call, then builds the tree in memory.
            var stackAreaHierarchies = new StackAreaHierarchyExtensionModel().Select(
                SelectedStackAreaYears.Value.Year
                , SelectedStackAreaYears.Value.Month
                , SelectedStackAreaYears.Value.Revision
                , SelectedStackAreaOrdererCategory.Value.Key);
            // ルートを作成。
            // 計算方法（StackAreaOrdererViewModelはStackAreaHierarchyRootViewModel）の子レコードを取得し
            // 個々の子列毎にStackAreaHierarchyRootViewModel配下のCollectionにStackAreaHierarchyViewModel
            // として格納する。
            // 子列の子列が存在する場合は、子列に格納したStackAreaHierarchyViewModelの配下にStackAreaHierarchyViewModel
            // として格納する。
            var stackAreaHierarchyRoots = new List<StackAreaHierarchyViewModel>();
            // Nodes with ParentNode 0 form the top level, sorted by DisplayOrder. For example,
            // given A(Node 1, ParentNode 0, DisplayOrder 2), B(Node 2, ParentNode 0, DisplayOrder
            // 1) and C(Node 3, ParentNode 1), the roots are B then A, and A.Children is [C].
            foreach (var stackAreaHierarchy in stackAreaHierarchies.Where(x => x.ParentNode == 0).OrderBy(x => x.DisplayOrder))
            {
                // Each top node gets its subtree from the recursive overload, matched on its own
                // Node value.
                var hierarchy = new StackAreaHierarchyViewModel(stackAreaHierarchy)
                {
                    Children = GetStackAreaHierarchies(stackAreaHierarchies, stackAreaHierarchy.Node)
                };
                stackAreaHierarchyRoots.Add(hierarchy);
            }
            var root = new StackAreaHierarchyRootViewModel()
            {
                Children = stackAreaHierarchyRoots
            };
            // Assigning a new root raises change notification for the whole tree.
            StackAreaHierarchyRoot.Value = root;
        }

        /// <summary>
        /// 引数で指定した子列の子列を取得して、StackAreaHierarchyViewModelのCollectionを作成する。
        /// </summary>
        private List<StackAreaHierarchyViewModel> GetStackAreaHierarchies(IEnumerable<StackAreaHierarchyExtensionDBEntity> dbEntities, long parentNode)
        {
            var children = new List<StackAreaHierarchyViewModel>();
            // Scans the full entity set once per node, keeping entities whose ParentNode equals
            // the given node, ordered by DisplayOrder.
            foreach (var entity in dbEntities.Where(x => x.ParentNode == parentNode).OrderBy(x => x.DisplayOrder))
            {
                var hierarchy = new StackAreaHierarchyViewModel(entity)
                {
                    Children = GetStackAreaHierarchies(dbEntities, entity.Node)
                };
                children.Add(hierarchy);
            }
            // Returns an empty list, never null, for a leaf, so Children is always set.
            return children;
        }
    }
}
