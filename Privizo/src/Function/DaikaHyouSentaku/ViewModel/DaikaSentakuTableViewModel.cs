/*
 * Drives the panel's cascading selection: a standard year loads orderer categories, an orderer
 * loads standard categories, and a category loads hierarchy list boxes or the tables directly
 * under it. The tables for the current level are filtered into PriceTables, and SetPage reorders
 * them by recent use and publishes one page of at most DisplayTableCount rows plus paging
 * information. A keyword switches to a search view that records breadcrumbs, runs the query on a
 * background task scoped by the selected breadcrumb, and pages SearchPriceTables instead, with
 * RpIsShowSearchView deciding which list is used. Selection state lives on the shared
 * DaikaSentakuVM, and whenever selections are rebuilt in code the change handlers are detached
 * first and reattached afterwards so that the assignments do not cascade.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Export.Excel.Section;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.StackData;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.DaikaHyouSentaku.Model;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Model.Location;
using Privizo.Model.Location.Entities;
using Privizo.Model.Location.Utilities;
using Privizo.Model.OriginalPriceTables;
using Privizo.Model.RecentStackOrders;
using Privizo.Types;
using Privizo.Common.Utility;
using PriceTableStandardEntity = Privizo.Core.Entities.UnitPriceKind.PriceTableStandardEntity;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
    /// <summary>
    /// Implements IDisposable because it subscribes to change events on the shared DaikaSentakuVM
    /// and on the recent-order stack; Dispose cancels any running search and detaches those
    /// handlers.
    /// </summary>
    public class DaikaSentakuTableViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Page size used both for the page count and for the Skip/Take slice in SetPage; for
        /// example 250 tables give (250 - 1) / 100 + 1 = 3 pages.
        /// </summary>
        private const int DisplayTableCount = 100; 

        #region プロパティ

        #region 内部パーツ
        /// <summary>
        /// Holds the selections shared with the rest of the panel (year, orderer, category, list
        /// and search selections, search view flag), which this class both reads and writes.
        /// </summary>
        public DaikaSentakuViewModel DaikaSentakuVM { get; }

        /// <summary>
        /// When false, GetFilteredPriceTables drops all three variants of this element family
        /// (standard, special and original); RefreshSelectionByLocation sets it to true when the
        /// restored table belongs to the family.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsFilterYardstick { get; set; }
        /// <summary>
        /// Same rule as RpIsFilterYardstick, applied to the machine operation family of element
        /// types.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsFilterMachineOperation { get; set; }
        /// <summary>
        /// Same rule as RpIsFilterYardstick, applied to the construction package family of element
        /// types.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsFilterConstruction { get; set; }
        public ReactiveCommand RcFilterView { get; }
        /// <summary>
        /// Supplies the unit and date filters; each applies only while its IsFliterUnit or
        /// IsFliterDate flag is on, and RefreshSelection turns both off so a restored table cannot
        /// be hidden by them.
        /// </summary>
        public FilterSelectViewModel FilterSetting { get; }

        /// <summary> 単価表基準年ComboBox内容 </summary>
        public ObservableCollection<YearMonthRevisionListItemViewModel> RpPriceTableStandardYears { get; private set; }
            = new ObservableCollection<YearMonthRevisionListItemViewModel>();
        /// <summary> 発注者区分ComboBox内容 </summary>
        public ObservableCollection<PriceTableOrdererCategoryListItemViewModel> RpPriceTableOrdererCategories { get; private set; }
            = new ObservableCollection<PriceTableOrdererCategoryListItemViewModel>();
        /// <summary> 工種区分ComboBox内容 </summary>
        public ObservableCollection<PriceTableStandardCategoryListItemViewModel> RpPriceTableStandardCategories { get; private set; }
            = new ObservableCollection<PriceTableStandardCategoryListItemViewModel>();
        /// <summary>
        /// One list box per hierarchy level, in level order: the box at index i shows level i + 1,
        /// which SetHierarchyCategories relies on when it removes boxes from index Level and
        /// updates the box at Level - 1.
        /// </summary>
        public ObservableCollection<PriceTableHierarchyCategoryListBoxViewModel> RpPriceTableHierarchyCategoryListBoxs { get; }
            = new ObservableCollection<PriceTableHierarchyCategoryListBoxViewModel>();
        /// <summary>
        /// The deepest hierarchy item chosen so far; ApplyFilterPriceTable lists tables under its
        /// Node, and it is null after ClearHierarchyCategories.
        /// </summary>
        public ReactivePropertySlim<PriceTableHierarchyCategoryListItemViewModel> RpSelectedHierarchyCategoryListItem { get; }
            = new ReactivePropertySlim<PriceTableHierarchyCategoryListItemViewModel>();
        /// <summary> 該当総数 </summary>
        public IEnumerable<PriceTableHeaderEntity> PriceTables { get; private set; }
            = Enumerable.Empty<PriceTableHeaderEntity>();
        /// <summary>
        /// The rows of the current page in the normal view; InitializePaging empties it.
        /// </summary>
        public ReactiveProperty<IEnumerable<PriceTableListItemViewModel>> RpDisplayPriceTables { get; }
            = new ReactiveProperty<IEnumerable<PriceTableListItemViewModel>>(Enumerable.Empty<PriceTableListItemViewModel>());
        /// <summary>
        /// Static, so one flag is shared by every instance of this view model; it is true only when
        /// the selection is non-empty and every selected item is original.
        /// </summary>
        public static ReactivePropertySlim<bool> RpIsEnableDelete { get; set; } = new ReactivePropertySlim<bool>();
        /// <summary>
        /// Read through the main window view model on each access; it supplies the recent-use order
        /// for SetPage and raises RecentItemChanged, which Dispose unsubscribes from.
        /// </summary>
        private PriceTableRecentStackOrderer PriceTableRecentStackOrderer => App.PrivizoMainWindowViewModel.PriceTableRecentStackOrderer;

        public ReactiveCommand RcTemporaryRegistration { get; }
        public ReactiveCommand RcNextView { get; }
        /// <summary>
        /// True only when exactly one item is selected, in either the list or the search results.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableGoNextButton { get; }
        public ReactiveCommand RcDeleteCommand { get; }
        #endregion 内部パーツ

        /// <summary>
        /// Replaced on every search; CreateSearchData cancels and disposes the previous source
        /// first, so only the latest search's token stays uncancelled.
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; set; }
        #region 状態
        /// <summary>
        /// True while a search task is awaited; its value is copied into every paging information
        /// object sent through RcSetPageInformation.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsBusy { get; }
        /// <summary>
        /// Set by SetPriceTableItems, SetPage and ExecuteSearch, and reset to false by
        /// InitializePaging.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsListEmpty { get; }
        /// <summary>
        /// Receives the paging state each time a page is published; InitializePaging sends one
        /// built only from the busy flag to clear the display.
        /// </summary>
        public ReactiveCommand<PriceTablePagingInformation> RcSetPageInformation { get; }
        /// <summary>
        /// Raised at the end of every SetPage so the list scrolls back to its top; Dispose replaces
        /// it with a fresh instance.
        /// </summary>
        public InteractionRequest<Confirmation> ScrollToSelectedRowRequest { get; private set; } = new InteractionRequest<Confirmation>();
        #endregion 状態

        #region 検索

        public ReactivePropertySlim<string> RpSearchWord { get; }

        /// <summary>
        /// The first list selection at the moment search mode was entered; when search is left with
        /// no result selected, its Node picks the page to show.
        /// </summary>
        private PriceTableListItemViewModel SelectedPriceTableAtStartOfSearch { get; set; }
        /// <summary>
        /// Snapshot of the breadcrumbs taken when search mode was entered: element 0 holds the
        /// orderer, element 1 the standard category, and the rest the hierarchy items, which Search
        /// uses to rebuild the normal view on exit.
        /// </summary>
        private List<BreadcrumbsItem> BreadcrumbsAtStartOfSearch { get; } = new List<BreadcrumbsItem>();

        /// <summary>
        /// The filtered, unpaged search results; SetPage slices it while the search view is shown.
        /// </summary>
        public IEnumerable<PriceTableHeaderEntity> SearchPriceTables { get; private set; } = Enumerable.Empty<PriceTableHeaderEntity>();
        public ReactiveProperty<IEnumerable<PriceTableListItemViewModel>> RpDisplaySearchPriceTables { get; set; }
            = new ReactiveProperty<IEnumerable<PriceTableListItemViewModel>>(Enumerable.Empty<PriceTableListItemViewModel>());

        public ReactiveCommand RcSearch { get; }
        /// <summary>
        /// Ids follow the selection depth: 0 for the orderer, 1 for the standard category and Level
        /// + 1 for each hierarchy item, so a level 1 item gets Id 2. CreateSearchData reads an
        /// entry with ElementAt(Id), which matches only while every list box up to the chosen one
        /// has a selection.
        /// </summary>
        public ReactiveProperty<BreadcrumbsItem[]> RpBreadcrumbs { get; }
        /// <summary>
        /// -1 searches the whole standard, 0 the selected orderer, 1 the standard category and 2 or
        /// more the hierarchy node of that breadcrumb.
        /// </summary>
        public ReactiveProperty<int> RpSelectedBreadcrumbId { get; }

        #region コンストラクタ

        /// <summary>
        /// Lists the estimate's price-table standards, selects the one the estimate uses (or the
        /// first), binds the commands and follows the selections held by the price-table selection
        /// view model.
        /// </summary>
        public DaikaSentakuTableViewModel(DaikaSentakuViewModel daikaSentakuVM)
        {
            DaikaSentakuVM = daikaSentakuVM;
            RpIsFilterYardstick = new ReactivePropertySlim<bool>(true);
            RpIsFilterMachineOperation = new ReactivePropertySlim<bool>(true);
            RpIsFilterConstruction = new ReactivePropertySlim<bool>(true);
            RcFilterView = new ReactiveCommand();
            FilterSetting = new FilterSelectViewModel();
            RpIsEnableGoNextButton = new ReactivePropertySlim<bool>();
            RcNextView = RpIsEnableGoNextButton.ToReactiveCommand();
            RcNextView.Subscribe(_ => On_RcNextView());
            RcTemporaryRegistration = new ReactiveCommand();
            RcDeleteCommand = RpIsEnableDelete.ToReactiveCommand();
            RcDeleteCommand.Subscribe(_ => On_RcDeleteButton());
            RpIsBusy = new ReactivePropertySlim<bool>();
            RpIsListEmpty = new ReactivePropertySlim<bool>();
            RcSetPageInformation = new ReactiveCommand<PriceTablePagingInformation>();
            RpSearchWord = new ReactivePropertySlim<string>(string.Empty);
            RcSearch = new ReactiveCommand();
            RcSearch.Subscribe(_ => Search());
            RcClearSearchWord = new ReactiveCommand();
            RcClearSearchWord.Subscribe(_ => ClearSearchWord());
            RpBreadcrumbs = new ReactiveProperty<BreadcrumbsItem[]>(new BreadcrumbsItem[0]);
            RpSelectedBreadcrumbId = new ReactiveProperty<int>(-1);
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;

            var unitPriceKind = CoreContext.Construction.UnitPriceKind;
            RpPriceTableStandardYears.AddRange(unitPriceKind.PriceTableStandards.Select(x =>
                new YearMonthRevisionListItemViewModel(x.PriceTableStandardYear.Value, x.PriceTableStandardMonth.Value, x.PriceTableStandardRevision.Value)));
            var selected = unitPriceKind.SelectedPriceTableStandard;
            DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value = RpPriceTableStandardYears.FirstOrDefault(x => selected != null &&
                x.Year == selected.PriceTableStandardYear.Value && x.Month == selected.PriceTableStandardMonth.Value && x.Revision == selected.PriceTableStandardRevision.Value)
                ?? RpPriceTableStandardYears.FirstOrDefault();
            if (DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value != null)
            {
                SetSelectedPriceTableStandard();
                SetPriceTableOrdererCategories();
            }

            RpSelectedBreadcrumbId.PropertyChanged += RpSelectedBreadcrumbId_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableStandardYear.PropertyChanged += RpSelectedPriceTableKindYear_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.PropertyChanged += RpSelectedPriceTableOrdererCategory_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableStandardCategory.PropertyChanged += RpSelectedPriceTableStandardCategory_PropertyChanged;
            DaikaSentakuVM.RpSearchSelectedPriceTables.PropertyChanged += RpSearchSelectedPriceTables_PropertyChanged;
            DaikaSentakuVM.RpListSelectedPriceTables.Pairwise().Subscribe(RpSelectedPriceTables_PropertyChanged);
            PriceTableRecentStackOrderer.RecentItemChanged += PriceTableRecentStackOrderer_RecentItemChanged;
        }

        #endregion コンストラクタ

        /// <summary>
        /// Choosing another breadcrumb reruns the search in the new scope, or leaves search mode
        /// when the word is blank.
        /// </summary>
        private void RpSelectedBreadcrumbId_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The null-conditional Trim treats a null word the same as an empty one.
            if (String.IsNullOrEmpty(RpSearchWord.Value?.Trim()))
                RcClearSearchWord.Execute();
            else
                ExecuteSearch();
        }
        /// <summary>検索ボタン処理</summary>
        private void Search()
        {
            // Works in two phases. Leaving search (blank word) restores the normal view, and
            // entering search from the normal view only builds breadcrumbs and returns. The query
            // itself runs through ExecuteSearch, either on a later call made while already in
            // search view or through the breadcrumb handler when the assigned Id raises it. The
            // selection is captured before it is cleared below so the chosen result can be
            // restored.
            var selectedPriceTableAtStartOfSearch
                = DaikaSentakuVM.RpSearchSelectedPriceTables.Value == null ?
                null : DaikaSentakuVM.RpSearchSelectedPriceTables.Value.FirstOrDefault();
            // Clearing now keeps the old result selection from surviving into the next view.
            DaikaSentakuVM.RpSearchSelectedPriceTables.Value = null;

            // Whitespace counts as blank, so a word of spaces leaves search mode instead of
            // running a query.
            if (String.IsNullOrWhiteSpace(RpSearchWord.Value))
            {
                //検索の解除。通常ビューに戻る
                if (DaikaSentakuVM.RpIsShowSearchView.Value)
                {
                    DaikaSentakuVM.RpIsShowSearchView.Value = false; //解除

                    // When a result was selected, the normal view is rebuilt around that table's
                    // own location instead of the breadcrumbs recorded at search start.
                    if (selectedPriceTableAtStartOfSearch != null)
                    {
                        // Resolves where the selected table lives in the current construction's
                        // price table tree.
                        var location = LocationUtility.GetPriceTableLocation(
                            App.RpConstructionManager.Value.Construction,
                            selectedPriceTableAtStartOfSearch.ToPriceTableListValueEntity());
                        // Keeps only positive nodes. The Take keeps everything up to the last one,
                        // and with no positive node the path becomes {0}, so RefreshSelection
                        // lists the tables directly under the standard category; for example nodes
                        // 12 and 34 give the path 12, 34.
                        var nodes = location.Nodes.Where(x => x.Node.Value > 0).ToList();
                        //選択状態の復元
                        RefreshSelectionByLocation(new PriceTableLocationPathEntity(
                            location.PriceTableStandardYear.Value,
                            location.PriceTableStandardMonth.Value,
                            location.PriceTableStandardRevision.Value,
                            location.PriceTableYear.Value,
                            location.PriceTableMonth.Value,
                            location.PriceTableRevision.Value,
                            location.PriceTableOrdererCategoryCode.Value,
                            location.PriceTableStandardCategoryCode.Value,
                            location.PriceTableCode.Value,
                            location.PriceTableElementType.Value,
                            nodes.Any() ? nodes.Take(nodes.IndexOf(nodes.LastOrDefault()) + 1).Select(x => x.Node.Value) : new [] {0L},
                            location.TargetNode.Value));
                        // RefreshSelectionByLocation detaches and reattaches the handlers and
                        // pages the list itself, so nothing below is needed on this path.
                        return;
                    }

                    //選択状態の復元 ※親階層まで戻す
                    DaikaSentakuVM.RpSelectedPriceTableStandardYear.PropertyChanged
                        -= RpSelectedPriceTableKindYear_PropertyChanged;
                    // The selection handlers are detached until paging is done; otherwise
                    // assigning the orderer and the category below would run
                    // SetPriceTableStandardCategories and SetRootHierarchyCategories again and
                    // clear the hierarchy being rebuilt.
                    DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.PropertyChanged
                        -= RpSelectedPriceTableOrdererCategory_PropertyChanged;
                    DaikaSentakuVM.RpSelectedPriceTableStandardCategory.PropertyChanged
                        -= RpSelectedPriceTableStandardCategory_PropertyChanged;
                    RpSelectedBreadcrumbId.PropertyChanged
                        -= RpSelectedBreadcrumbId_PropertyChanged;

                    //発注者区分
                    RpPriceTableOrdererCategories.Clear();
                    //工種区分
                    RpPriceTableStandardCategories.Clear();
                    //直下工種
                    ClearHierarchyCategories();
                    //表題／金額項目 ・1ページの初期化
                    InitializePaging();

                    //発注者区分を生成
                    SetPriceTableOrdererCategories();
                    //検索画面の起点に戻す
                    var order = BreadcrumbsAtStartOfSearch.ElementAtOrDefault(0)?.OrdererCategoryListItem;
                    // First assumes the orderer recorded in the breadcrumbs is still among the
                    // regenerated categories and throws if it is not; with no breadcrumb at index
                    // 0 the orderer selection is cleared.
                    DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.Value = order == null
                        ? null
                        : RpPriceTableOrdererCategories.First(x =>
                            x.PriceTableYear == order.PriceTableYear &&
                            x.PriceTableMonth == order.PriceTableMonth &&
                            x.PriceTableRevision == order.PriceTableRevision &&
                            x.PriceTableOrdererCategoryCode == order.PriceTableOrdererCategoryCode);

                    //工種区分を生成
                    SetPriceTableStandardCategories();
                    // Index 1 exists only if a standard category was selected when search started.
                    var standard = BreadcrumbsAtStartOfSearch.ElementAtOrDefault(1)?.StandardCategoryItem;
                    DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value = standard == null
                        ? null
                        : RpPriceTableStandardCategories.First(x =>
                            x.PriceTableYear == standard.PriceTableYear &&
                            x.PriceTableMonth == standard.PriceTableMonth &&
                            x.PriceTableRevision == standard.PriceTableRevision &&
                            x.PriceTableOrdererCategoryCode == standard.PriceTableOrdererCategoryCode &&
                            x.PriceTableStandardCategoryCode == standard.PriceTableStandardCategoryCode);
                    // The hierarchy and the table list can be rebuilt only under a selected
                    // category.
                    if (DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value != null)
                    {
                        // The node path starts with 0 so the first lookup returns the root level;
                        // for hierarchy breadcrumbs with nodes 5 and 9 the path is 0, 5, 9, giving
                        // level 1 under the root, level 2 under 5 and level 3 under 9.
                        var standardCategoryEntity = DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value.ToStandardCategoryEntity();
                        //検索パスを レベル1(0) から生成する
                        var nodes = new List<long> { 0 };
                        nodes.AddRange(BreadcrumbsAtStartOfSearch
                            .Select(x => x.HierarchyCategoryItem)
                            .OfType<PriceTableHierarchyCategoryListItemViewModel>()
                            .Select(x => x.Node)
                            );
                        SetAndSelectHierarchyCategories(standardCategoryEntity, nodes);
                        // Lists the tables under the deepest breadcrumb node, or under node 0 when
                        // the search started with no hierarchy item selected.
                        SetPriceTableItems(standardCategoryEntity, nodes.LastOrDefault());
                    }

                    //代価表項目 ページ選択
                    SetPage(0, SelectedPriceTableAtStartOfSearch?.Node ?? 0);

                    // Reattached only after the selection and paging are complete, so the restore
                    // raises no cascading refresh.
                    DaikaSentakuVM.RpSelectedPriceTableStandardYear.PropertyChanged
                        += RpSelectedPriceTableKindYear_PropertyChanged;
                    DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.PropertyChanged
                        += RpSelectedPriceTableOrdererCategory_PropertyChanged;
                    DaikaSentakuVM.RpSelectedPriceTableStandardCategory.PropertyChanged
                        += RpSelectedPriceTableStandardCategory_PropertyChanged;
                    RpSelectedBreadcrumbId.PropertyChanged
                        += RpSelectedBreadcrumbId_PropertyChanged;
                }
                //表示中の検索に対して空白検索をすると表示が更新されないが、それは要求仕様だから放置する。
            }
            else
            {
                //検索開始。検索ビューに切り替える。
                if (!DaikaSentakuVM.RpIsShowSearchView.Value)
                {
                    // Switches to the search view before the breadcrumbs are built.
                    DaikaSentakuVM.RpIsShowSearchView.Value = true;

                    //パンくずリスト作成

                    var breadcrumbItems = new List<BreadcrumbsItem>();
                    // Breadcrumbs follow the selection depth: a category is added only under a
                    // selected orderer, and hierarchy items only under a selected category.
                    if (DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.Value != null)
                    {
                        breadcrumbItems.Add(new BreadcrumbsItem(0, DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.Value));
                        if (DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value != null)
                        {
                            breadcrumbItems.Add(new BreadcrumbsItem(1, DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value));
                            // Only list boxes with a selection contribute, each tagged with Id
                            // Level + 1 so the ids continue after 0 and 1.
                            breadcrumbItems.AddRange(RpPriceTableHierarchyCategoryListBoxs
                                .Where(x => x.RpSelectedItem.Value != null)
                                .Select(x => new BreadcrumbsItem(x.RpSelectedItem.Value.Level + 1, x.RpSelectedItem.Value))
                                .ToArray());
                        }
                    }

                    RpBreadcrumbs.Value = breadcrumbItems.ToArray();
                    var lastBreadcrumb = RpBreadcrumbs.Value.LastOrDefault();
                    // With no breadcrumbs the Id is -1, which CreateSearchData treats as a search
                    // over the whole standard; the assignment can raise
                    // RpSelectedBreadcrumbId_PropertyChanged and start the query.
                    RpSelectedBreadcrumbId.Value = lastBreadcrumb != null ? lastBreadcrumb.Id : -1;

                    //画面復元用データ一時置き
                    if (DaikaSentakuVM.RpListSelectedPriceTables.Value != null
                        && DaikaSentakuVM.RpListSelectedPriceTables.Value.Any())
                    {
                        this.SelectedPriceTableAtStartOfSearch = DaikaSentakuVM.RpListSelectedPriceTables.Value.First();
                    }

                    // The snapshot is replaced, never merged, so only the breadcrumbs of the
                    // latest entry into search are restored.
                    BreadcrumbsAtStartOfSearch.Clear();
                    BreadcrumbsAtStartOfSearch.AddRange(breadcrumbItems.ToArray());

                    //ページング情報クリア」は検索結果が返ってきたときに行う
                    //「原単位一覧のクリア」はここでやるとビジーステートが走るので
                    //検索結果が返ってきたときに行う。
                    return;
                }
                // Already in search view, so the new word is searched within the current
                // breadcrumb scope.
                ExecuteSearch();
            }
        }

        public ReactiveCommand RcClearSearchWord { get; }
        /// <summary>
        /// Emptying the word and calling Search takes the blank-word path, which leaves search mode
        /// and restores the selection.
        /// </summary>
        private void ClearSearchWord()
        {
            RpSearchWord.Value = String.Empty;
            Search();
        }
        /// <summary>検索モードにある場合、抜け出す</summary>
        private void RejectSearch()
        {
            //ワードクリア
            RpSearchWord.Value = String.Empty;
            //選択明け
            DaikaSentakuVM.RpSearchSelectedPriceTables.Value = null;
            //検索モード解除
            DaikaSentakuVM.RpIsShowSearchView.Value = false;
        }
        #endregion 検索
        #endregion プロパティ

        #region パネル表示時操作

        #region フィルター表示コンボボックス操作時の操作
        //フィルター表示時操作
        //フィルタの表示
        //代価表リストなどにフィルタリング結果を出力する

        private void RpSelectedPriceTableKindYear_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Leaves search mode without restoring anything, because a different standard year
            // makes the recorded breadcrumbs meaningless.
            RejectSearch();
            //フィルター表示ComboBoxの値が変更されたときに呼び出される。

            //選択値が更新されたので、これより下にあるコンボボックスアイテムを再生成する

            //下位コンボボックスを消去
            RpPriceTableOrdererCategories.Clear();
            RpPriceTableStandardCategories.Clear();

            //下位階層コンボボックスを消去
            ClearHierarchyCategories();

            //下位ComboBox方向への連鎖的更新

            //発注者区分
            SetSelectedPriceTableStandard();
            // The construction's selected standard is updated first so the orderers are loaded for
            // the newly chosen year.
            SetPriceTableOrdererCategories();
        }

        /// <summary>
        /// A new orderer rebuilds the standard categories, which in turn clears the hierarchy and
        /// paging.
        /// </summary>
        private void RpSelectedPriceTableOrdererCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //工種区分
            SetPriceTableStandardCategories();
        }

        /// <summary>
        /// A cleared category leaves no level to list, so the hierarchy and the page are emptied
        /// instead of rebuilt.
        /// </summary>
        private void RpSelectedPriceTableStandardCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //直下工種項目構築
            if (DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value == null)
            {
                //自身がnull なので 表題項目も初期化。ページング情報も初期化
                ClearHierarchyCategories();
                //表題／金額項目 Value=null  ・1ページの初期化
                InitializePaging();
                return;
            }
            // Rebuilds from the root level of the newly selected category.
            SetRootHierarchyCategories();
        }

        /// <summary>
        /// Example: with three items selected, one of them not original, Go next is off (count is
        /// not 1) and Delete is off (not all original).
        /// </summary>
        private void RpSelectedPriceTables_PropertyChanged(OldNewPair<IEnumerable<PriceTableListItemViewModel>> value)
        {
            //進むボタンの操作可、不可判定
            RpIsEnableGoNextButton.Value = value.NewItem != null && value.NewItem.Count() == 1;
            RpIsEnableDelete.Value = value.NewItem != null && value.NewItem.Count() != 0
                && !value.NewItem.Any(x => !x.IsOriginal);
        }

        /// <summary>
        /// Same rules as RpSelectedPriceTables_PropertyChanged, evaluated against the search result
        /// selection.
        /// </summary>
        private void RpSearchSelectedPriceTables_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //検索モード時の選択にしか使われない

            //進むボタンの操作可、不可判定
            RpIsEnableGoNextButton.Value = DaikaSentakuVM.RpSearchSelectedPriceTables.Value != null
                && DaikaSentakuVM.RpSearchSelectedPriceTables.Value.Count() == 1;

            //削除ボタンの操作可、不可判定
            RpIsEnableDelete.Value = DaikaSentakuVM.RpSearchSelectedPriceTables.Value != null
                && DaikaSentakuVM.RpSearchSelectedPriceTables.Value.Count() != 0
                && !DaikaSentakuVM.RpSearchSelectedPriceTables.Value.Any(x => !x.IsOriginal);
        }

        #region 補助メソッド
        /// <summary>
        /// Matches the selected year, month and revision against the construction's standards;
        /// First throws if none matches, and the selected year value must be non-null.
        /// </summary>
        public PriceTableStandardEntity GetCurrentPriceTableStandard()
        {
            return CoreContext.Construction.UnitPriceKind.PriceTableStandards.First(x =>
                x.PriceTableStandardYear.Value == DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value.Year &&
                x.PriceTableStandardMonth.Value == DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value.Month &&
                x.PriceTableStandardRevision.Value == DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value.Revision);
        }
        /// <summary>
        /// Stores the current standard on the shared UnitPriceKind so other code sees the same year
        /// as this panel.
        /// </summary>
        private void SetSelectedPriceTableStandard()
        {
            var currentStandard = GetCurrentPriceTableStandard();
            CoreContext.Construction.UnitPriceKind.SelectedPriceTableStandard = currentStandard;
        }

        /// <summary>
        /// Clears the hierarchy and paging first, because a new orderer list invalidates everything
        /// below it, then loads the orderers of the current standard.
        /// </summary>
        private void SetPriceTableOrdererCategories()
        {
            ClearHierarchyCategories();
            InitializePaging();

            var sel = GetCurrentPriceTableStandard();

            var orderers = CoreContext.Construction.PriceTableAccessor.GetOrderers(sel).Select(x =>
                new PriceTableOrdererCategoryListItemViewModel(x)).ToArray();
            RpPriceTableOrdererCategories.Clear();
            RpPriceTableOrdererCategories.AddRange(orderers);
        }

        private void SetPriceTableStandardCategories()
        {
            ClearHierarchyCategories();
            InitializePaging();
            // With no orderer chosen there is nothing to load, so the category list is just
            // emptied.
            if (DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.Value == null)
            {
                RpPriceTableStandardCategories.Clear();
                return;
            }
            var orderer = DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.Value.ToOrdererCategoryEntity();
            // Categories come from GetExtendedStandardCategories of the selected orderer, wrapped
            // as list items.
            var item = CoreContext.Construction.PriceTableAccessor.GetExtendedStandardCategories(orderer).Select(x =>
                new PriceTableStandardCategoryListItemViewModel(x)).ToArray();
            RpPriceTableStandardCategories.Clear();
            RpPriceTableStandardCategories.AddRange(item);
        }

        /// <summary>
        /// A category with children gets a level 1 list box with nothing selected, and the table
        /// list stays empty until an item is picked; a category without children lists its tables
        /// directly under parent node 0 and shows page 0.
        /// </summary>
        public void SetRootHierarchyCategories()
        {
            //工種区分で 子階層不要は確認済み                        
            ClearHierarchyCategories();
            InitializePaging();

            var sel = DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value;
            if (sel == null)
                return;

            if (sel.HasChild)
            {
                // Each tuple's Item1 provides the node data and Item2 fills the has-child argument
                // of the list item.
                var tmp = CoreContext.Construction.PriceTableAccessor.GetCategoryHierarchies(sel.ToStandardCategoryEntity(), 0L)
                    .Select(x => new PriceTableHierarchyCategoryListItemViewModel(
                        1, x.Item1.ParentNode, x.Item1.Node, x.Item1.CategoryName, x.Item2));
                RpPriceTableHierarchyCategoryListBoxs.Add(new PriceTableHierarchyCategoryListBoxViewModel(tmp));
                //下位階層コンボボックスの選択は行わないため、工種指定しての代価表リストアップは実施しない
            }
            else
            {
                SetPriceTableItems(sel.ToStandardCategoryEntity(), 0);
                //代価表項目 ページ選択
                SetPage();
            }
        }

        /// <summary>
        /// リストボックス選択項目から下位階層を作成し表示
        /// 合わせて代価表の羅列も行う
        /// </summary>
        public void SetHierarchyCategories(PriceTableHierarchyCategoryListItemViewModel selectedItem)
        {
            //上位リスト選択 
            RpSelectedHierarchyCategoryListItem.Value = selectedItem;

            // Requires a selected standard category; the value is dereferenced without a null
            // check.
            var standardEntity = DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value.ToStandardCategoryEntity();
            // Boxes from index Level onward are removed, so for three boxes and a pick at level 1
            // the boxes at indices 2 and 1 go, the selection is set on the box at index 0, and the
            // children form a new level 2 box.
            if (DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value.HasChild)
            {
                //リスト作成

                //選択リスト ・選択位置以下を破棄
                for (var i = RpPriceTableHierarchyCategoryListBoxs.Count - 1; i >= selectedItem.Level; --i)
                    RpPriceTableHierarchyCategoryListBoxs.RemoveAt(i);

                //表示中のリスト ・リストの選択アイテムを更新
                RpPriceTableHierarchyCategoryListBoxs.ElementAt(selectedItem.Level - 1).RpSelectedItem.Value = selectedItem;
            
                // A leaf returns no children, and in that case no empty list box is added.
                var results = CoreContext.Construction.PriceTableAccessor.GetCategoryHierarchies(standardEntity, selectedItem.Node)
                    .Select(x => new PriceTableHierarchyExtensionEntity(x)).ToArray();
                if (results.Any())
                {
                    var row = results.Select(x => new PriceTableHierarchyCategoryListItemViewModel(selectedItem.Level + 1, x.ParentNode, x.Node, x.CategoryName, x.HasChild));
                    RpPriceTableHierarchyCategoryListBoxs.Add(new PriceTableHierarchyCategoryListBoxViewModel(row));
                }
            }

            // Tables are listed under the selected node whether or not it has children, and the
            // list opens on page 0.
            SetPriceTableItems(standardEntity, selectedItem.Node);
            //代価表項目 ページ選択
            SetPage(targetNode: 0);
        }

        /// <summary>
        /// リスト作成
        /// </summary>
        /// <param name="standardCategoryEntity"> </param>
        /// <param name="parentNodes"> 選択状態を作るための情報。発注パネルから飛んできた場合 </param>
        private void SetAndSelectHierarchyCategories(StandardCategoryEntity standardCategoryEntity, IEnumerable<long> parentNodes)
        {
            // Each node of the path is queried for its children, and all lookups run when ToArray
            // materializes the outer query. The first empty result stops building list boxes. A
            // row is selected when its node appears anywhere in the path, and the last selected
            // row becomes RpSelectedHierarchyCategoryListItem. The new boxes are appended, so
            // callers clear the list first.
            var results = parentNodes.Select(x => CoreContext.Construction.PriceTableAccessor
                .GetCategoryHierarchies(standardCategoryEntity, x)
                .Select(y => new PriceTableHierarchyExtensionEntity(y))).ToArray();
            var foundListBoxViewModel = new List<PriceTableHierarchyCategoryListBoxViewModel>();
            var level = 0;
            foreach (var result in results)
            {
                // An empty level ends the chain, because deeper path nodes cannot have list boxes
                // above them.
                if (result.Count() == 0)
                    break;
                var listItemViewModels = new List<PriceTableHierarchyCategoryListItemViewModel>();
                // Level starts at 0 and is incremented first, so the first list box is level 1,
                // matching SetRootHierarchyCategories.
                level++; //0で加算
                foreach (var tmp in result)
                {
                    var row = new PriceTableHierarchyCategoryListItemViewModel(
                        level, tmp.ParentNode, tmp.Node, tmp.CategoryName, tmp.HasChild);
                    listItemViewModels.Add(row);
                }
                var selectedRow = listItemViewModels.FirstOrDefault(x => parentNodes.Contains(x.Node));
                var listBox = new PriceTableHierarchyCategoryListBoxViewModel(listItemViewModels, selectedRow);
                foundListBoxViewModel.Add(listBox);
                if (selectedRow != null)
                    RpSelectedHierarchyCategoryListItem.Value = selectedRow;
            }
            // Added in one call after the whole chain is built.
            RpPriceTableHierarchyCategoryListBoxs.AddRange(foundListBoxViewModel);
        }
        #endregion 補助メソッド
        #endregion フィルター表示コンボボックス操作時の操作
        #endregion パネル表示時操作

        #region 検索
        /// <summary>
        /// The trimmed word is written back so the text box shows what was searched, and an empty
        /// word throws, so callers must check for blank input first. Cancellation is swallowed and
        /// leaves result empty; any other exception is printed and rethrown.
        /// </summary>
        private async void ExecuteSearch()
        {
            RpSearchWord.Value = RpSearchWord.Value.Trim();
            var searchWord = RpSearchWord.Value;
            if (String.IsNullOrEmpty(searchWord))
                throw new Exception("入力値無しの検索不可");

            // The old results are dropped up front, so the search view never pages stale rows
            // while the query runs.
            RpIsBusy.Value = true;
            //設計単価表単位抽出
            SearchPriceTables = Enumerable.Empty<PriceTableHeaderEntity>();
            RpIsListEmpty.Value = false;

            // The standard is resolved on the calling thread before the background task starts.
            var standard = GetCurrentPriceTableStandard();
            var result = Enumerable.Empty<PriceTableHeaderEntity>();
            var searchToken = CancellationToken.None;
            try
            {
                //メインスレッドにていくつかの設定変更ををしているかもしれないのでConfigureAwaitしない
                var searchTask = CreateSearchData(standard, searchWord);
                searchToken = CancellationTokenSource.Token;
                result = await searchTask;
            }
            catch (Exception e)
            {
                //キャンセル操作時は 続行する
                if (!(e is OperationCanceledException))
                {
                    Console.WriteLine(e.Message);
                    throw;
                }
            }
            // Checks this search's own token, which a newer search or Dispose cancels; the busy
            // flag, results and the empty flag are published only while it is not cancelled.
            if (!searchToken.IsCancellationRequested)
            {
                RpIsBusy.Value = false;
                SearchPriceTables = result;
                SetPage();
                // Set after SetPage, so it overrides the flag SetPage leaves for the search view.
                RpIsListEmpty.Value = !result.Any();
            }

        }
        /// <summary>
        /// 検索ワードを代価表名と単位に対して作用させ検索結果生成
        /// 次のタスクを生成するまでAwait がかからないため
        /// クリック直後にカーソルが砂時計になってしまうので
        /// 非同期で処理させる。
        /// </summary>
        private Task<IEnumerable<PriceTableHeaderEntity>> CreateSearchData(PriceTableStandardEntity standard, String searchWord)
        {
            //検索中リストを生成する前に、検索中なら中断
            CancellationTokenSource?.Cancel();
            // A running search is cancelled before its source is replaced. The token is copied
            // into a local so the task keeps its own token after the property points to a new
            // source.
            CancellationTokenSource?.Dispose();
            CancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = CancellationTokenSource.Token;

            //ボタン操作を ブロックしたくないので非同期で走らせる。
            return Task.Run(() =>
            {
                IEnumerable<PriceTableHeaderEntity> priceTables;

                // The breadcrumb Id and list are read inside the task, when it runs. For example,
                // Id 3 reads ElementAt(3), the level 2 hierarchy breadcrumb, and searches under
                // its Node.
                switch (RpSelectedBreadcrumbId.Value)
                {
                    case -1:
                        //全件検索
                        priceTables = CoreContext.Construction.PriceTableAccessor.GetPriceTableListBySearch(
                            standard, searchWord, cancellationToken);
                        break;
                    case 0:
                        //発注者単位検索
                        var ordererEntity = RpBreadcrumbs.Value.ElementAt(0).OrdererCategoryListItem;
                        // The search API takes an entity, so one is rebuilt from the list item's
                        // year, month, revision and orderer code.
                        var orderer = new OrdererCategoryEntity(
                            ordererEntity.PriceTableYear, ordererEntity.PriceTableMonth, ordererEntity.PriceTableRevision,
                            ordererEntity.PriceTableOrdererCategoryCode);
                        priceTables = CoreContext.Construction.PriceTableAccessor.GetPriceTableListBySearch(
                            standard, orderer, searchWord, cancellationToken);
                        break;
                    case 1:
                        //工種単位検索
                        var standardCategoryEntity = RpBreadcrumbs.Value.ElementAt(1).StandardCategoryItem;
                        var standardCategory = new StandardCategoryEntity(
                            standardCategoryEntity.PriceTableYear, standardCategoryEntity.PriceTableMonth, standardCategoryEntity.PriceTableRevision,
                            standardCategoryEntity.PriceTableOrdererCategoryCode, standardCategoryEntity.PriceTableStandardCategoryCode);
                        // Node 0 searches the whole standard category rather than one hierarchy
                        // branch.
                        priceTables = CoreContext.Construction.PriceTableAccessor.GetPriceTableListBySearch(
                            standard, standardCategory, 0, searchWord, cancellationToken);
                        break;
                    default:
                        //工種階層単位検索
                        var standardCategoryEntity2 = RpBreadcrumbs.Value.ElementAt(1).StandardCategoryItem;
                        var standardCategory2 = new StandardCategoryEntity(
                            standardCategoryEntity2.PriceTableYear, standardCategoryEntity2.PriceTableMonth, standardCategoryEntity2.PriceTableRevision,
                            standardCategoryEntity2.PriceTableOrdererCategoryCode, standardCategoryEntity2.PriceTableStandardCategoryCode);
                        priceTables = CoreContext.Construction.PriceTableAccessor.GetPriceTableListBySearch(
                            standard, standardCategory2,
                            RpBreadcrumbs.Value.ElementAt(RpSelectedBreadcrumbId.Value).HierarchyCategoryItem.Node,
                            searchWord, cancellationToken);
                        break;
                }

                // Filtering also runs on the background thread and reads the filter properties
                // there; a cancelled token yields an empty result instead of filtering.
                return cancellationToken.IsCancellationRequested ?
                    Enumerable.Empty<PriceTableHeaderEntity>() :
                    GetFilteredPriceTables(priceTables);
            }, cancellationToken);

        }

        #endregion 検索

        #region 共通
        /// <summary>
        /// Fetches, filters and stores the tables but does not page them, so every caller follows
        /// with SetPage.
        /// </summary>
        private void SetPriceTableItems(StandardCategoryEntity targetStandard, long parentNode)
        {
            var result = CoreContext.Construction.PriceTableAccessor.GetPriceTableList(
                GetCurrentPriceTableStandard(), targetStandard, parentNode);
            PriceTables = GetFilteredPriceTables(result);
            RpIsListEmpty.Value = !PriceTables.Any();
        }
        /// <summary>
        /// The selected item is cleared along with the boxes so ApplyFilterPriceTable cannot use a
        /// node from a list that no longer exists.
        /// </summary>
        private void ClearHierarchyCategories()
        {
            RpSelectedHierarchyCategoryListItem.Value = null;
            RpPriceTableHierarchyCategoryListBoxs.Clear();
        }
        /// <summary>
        /// Empties both display lists and both selections, so the button handlers turn Go next and
        /// Delete off, then sends paging information built only from the busy flag.
        /// </summary>
        private void InitializePaging()
        {

            RpDisplaySearchPriceTables.Value = Enumerable.Empty<PriceTableListItemViewModel>();
            DaikaSentakuVM.RpSearchSelectedPriceTables.Value = Enumerable.Empty<PriceTableListItemViewModel>();
            RpDisplayPriceTables.Value = Enumerable.Empty<PriceTableListItemViewModel>();
            DaikaSentakuVM.RpListSelectedPriceTables.Value = Enumerable.Empty<PriceTableListItemViewModel>();
            RpIsListEmpty.Value = false;

            var ppi = new PriceTablePagingInformation(RpIsBusy.Value);
            RcSetPageInformation.Execute(ppi);


        }
        /// <summary>
        /// Slices the list for the current view after ordering it by recent use. With 250 tables,
        /// page 2 shows rows 201 to 250, previous is on (201 &gt; 100) and next is off. A nonzero
        /// targetNode forces page 0 when both arguments are given and then moves to the page
        /// holding that node, for example index 137 gives page 1, rows 101 to 200.
        /// </summary>
        public void SetPage(int targetPageIndex = 0, long targetNode = 0)
        {
            // The unordered list is also handed to DaikaSentakuVM so it holds exactly what is
            // being paged.
            var viewPriceTables = DaikaSentakuVM.RpIsShowSearchView.Value ? SearchPriceTables : PriceTables;
            DaikaSentakuVM.ViewNotOrderedPriceTables = viewPriceTables;
            var updatableProp = DaikaSentakuVM.RpIsShowSearchView.Value ? RpDisplaySearchPriceTables : RpDisplayPriceTables;

            // In the normal view an empty list counts as empty only when a category is selected,
            // so "no data" appears only after a real lookup; in the search view ExecuteSearch sets
            // the flag afterwards.
            if (viewPriceTables == null || !viewPriceTables.Any())
            {
                InitializePaging();
                RpIsListEmpty.Value = !DaikaSentakuVM.RpIsShowSearchView.Value &&
                                      DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value != null;
                return;
            }

            var count = viewPriceTables.Count();
            //ページ総数
            var pageCount = (count - 1) / DisplayTableCount + 1;
            // Throws for a page outside 0 to pageCount - 1.
            if (targetPageIndex < 0 || targetPageIndex >= pageCount)
                throw new Exception($"指定ページ無し {targetPageIndex}page");

            if (targetPageIndex != 0 && targetNode != 0)
                targetPageIndex = 0;

            //直近使用項目 ソート
            var orderdItems = PriceTableRecentStackOrderer.GetOrderedItems(viewPriceTables, true);

            // indexFirst and indexFinal are 1-based and inclusive; page 0 shows 1 to
            // Math.Min(count, 100).
            var indexFirst = 1;
            var indexFinal = Math.Min(count, DisplayTableCount);

            if (targetPageIndex != 0)
            {
                //直接ページ指定アリ
                indexFirst = targetPageIndex * DisplayTableCount + 1;
                indexFinal = Math.Min(count, (targetPageIndex + 1) * DisplayTableCount);
            }
            else if (targetNode != 0)
            {
                //ノード(代価表への直接パス)指定。該当データが含まれるページ番号に修正
                var result = orderdItems.Select((x, i) => (Item: x, Index: i)).FirstOrDefault(x => x.Item.PriceTable.Node == targetNode);
                if (result.Item != null)
                {
                    targetPageIndex = result.Index / DisplayTableCount;
                    indexFirst = targetPageIndex * DisplayTableCount + 1;
                    indexFinal = Math.Min(count, (targetPageIndex + 1) * DisplayTableCount);
                }
                else
                {
                    //無かった場合は フォールバック
                    targetNode = 0;
                }
            }

            //ページング情報更新
            var pagingInfo = new PriceTablePagingInformation(RpIsBusy.Value, count, targetPageIndex, indexFirst, indexFinal, indexFirst > DisplayTableCount, indexFinal < count);
            // The previous flag is on when the range starts past the first page, and the next flag
            // is on when it ends before the last table.
            RcSetPageInformation.Execute(pagingInfo);

            //代価表リスト ・原単位一覧の更新
            updatableProp.Value =
                orderdItems.Skip(targetPageIndex * DisplayTableCount).Take(DisplayTableCount)
                    .Select(x => new PriceTableListItemViewModel(x, DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value)).ToArray();

            // Selects the row of the target node, which the lookup above placed on this page, or
            // else the first row; the selection is always written to RpSearchSelectedPriceTables.
            if (targetNode != 0)
                DaikaSentakuVM.RpSearchSelectedPriceTables.Value = new List<PriceTableListItemViewModel> { updatableProp.Value.First(x => x.Node == targetNode) };
            else
                DaikaSentakuVM.RpSearchSelectedPriceTables.Value = new List<PriceTableListItemViewModel> { updatableProp.Value.First() };

            //ScrollViewerのスクロールをリセットして、新しいページになったらスクロールも先頭に戻す
            ScrollToSelectedRowRequest.Raise(null);
        }

        #endregion 共通

        #region 項目の絞込み

        /// <summary>
        /// 単価表リスト（絞込）ボタン処理
        /// </summary>
        public void ApplyFilterPriceTable()
        {
            // In search view the search itself is rerun, since filtering happens inside the search
            // task.
            if (DaikaSentakuVM.RpIsShowSearchView.Value)
            {
                //検索結果のフィルタを適用させる
                if (String.IsNullOrEmpty(RpSearchWord.Value?.Trim()))
                    RcClearSearchWord.Execute();
                else
                    ExecuteSearch();
                return;
            }

            // Without a category there are no tables to refilter.
            if (DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value == null)
                return;

            var standardCategoryEntity = DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value.ToStandardCategoryEntity();

            // Refilters under the deepest selected hierarchy item and returns to page 0.
            if (RpSelectedHierarchyCategoryListItem.Value != null)
            {
                SetPriceTableItems(standardCategoryEntity, RpSelectedHierarchyCategoryListItem.Value.Node);
                //代価表項目 ページ選択
                SetPage(targetNode: 0);
                return;
            }
            // A category with children but no hierarchy selection is left as is, matching
            // SetRootHierarchyCategories, which lists nothing in that case.
            if (!DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value.HasChild)
            {
                //直に代価表を表示
                SetPriceTableItems(standardCategoryEntity, 0);
                //代価表項目 ページ選択
                SetPage(targetNode: 0);
            }
        }

        /// <summary>
        /// An unchecked family flag removes its three element types, while the unit and date
        /// filters act only when enabled. ToArray fixes the result so later changes to the filter
        /// flags do not alter a list already stored or paged.
        /// </summary>
        private IEnumerable<PriceTableHeaderEntity> GetFilteredPriceTables(IEnumerable<PriceTableHeaderEntity> priceTables)
        {
            var result = priceTables;
            if (!RpIsFilterYardstick.Value)
                result = result.Where(x =>
                    x.ElementType != PriceTableElementType.Yardstick &&
                    x.ElementType != PriceTableElementType.SpecialYardstick &&
                    x.ElementType != PriceTableElementType.OriginalYardstick);
            if (!RpIsFilterMachineOperation.Value)
                result = result.Where(x =>
                    x.ElementType != PriceTableElementType.MachineOperation &&
                    x.ElementType != PriceTableElementType.SpecialMachineOperation &&
                    x.ElementType != PriceTableElementType.OriginalMachineOperation);
            if (!RpIsFilterConstruction.Value)
                result = result.Where(x =>
                    x.ElementType != PriceTableElementType.ConstructionPackage &&
                    x.ElementType != PriceTableElementType.SpecialConstructionPackage &&
                    x.ElementType != PriceTableElementType.OriginalConstructionPackage);

            if (FilterSetting.IsFliterUnit.Value)
                result = result.Where(x => FilterSetting.IsCheckShowUnit(x.Unit));

            if (FilterSetting.IsFliterDate.Value)
                result = result.Where(x => FilterSetting.IsCheckShowDate(x.UpdateDate));


            return result.ToArray();
        }


        #endregion 項目の絞込み

        #region モデルイベント購読
        /// <summary>
        /// Repages when the recent-use stack changes in a way that affects the shown list: when a
        /// removed item is in it (the item is being moved), or when the added item is in it. Other
        /// changes are ignored, and SetPage with default arguments returns to page 0.
        /// </summary>
        private void PriceTableRecentStackOrderer_RecentItemChanged(object sender, RecentStackedEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException();

            var rpPriceTables = DaikaSentakuVM.RpIsShowSearchView.Value ? this.SearchPriceTables : PriceTables;

            if (rpPriceTables == null || rpPriceTables.Any() == false)
                return;

            // Items are compared with IsEqualValue, not by reference, against the list of the
            // active view.
            if (e.RemovedItems.Any(x => rpPriceTables.Any(y => x.IsEqualValue(y))))
            {
                //JoinedChildren の項目が RemovedChildren の段階で見つかったので、
                //積み替えタイプの移動でしかない。
                SetPage();
                return;
            }

            // An added item outside the shown list cannot change its order, so no repaging is
            // needed.
            if (e.AddedItem == null || rpPriceTables.Any(x => e.AddedItem.IsEqualValue(x)) == false)
                return;

            SetPage();
        }
        #endregion モデルイベント購読

        #region リスト項目クリック

        #region 単価選択画面から単価編輯画面へ行くにあたっての画面復元
        /// <summary>
        /// 原単位の編輯画面から戻った場合の、
        /// 画面再現動作
        /// </summary>
        /// <param name="location"> モデルから渡されてきた直近処理用のデータ</param>
        internal void RefreshSelectionByLocation(PriceTableLocationPathEntity location)
        {
            // Turns on the filter of the target's element family so the restored table is not
            // filtered out; it never turns a flag off.
            void RejectCheckBox()
            {
                if (location.PriceTableElementType == PriceTableElementType.Yardstick
                    || location.PriceTableElementType == PriceTableElementType.SpecialYardstick
                    || location.PriceTableElementType == PriceTableElementType.OriginalYardstick)
                    RpIsFilterYardstick.Value = true;
                else if (location.PriceTableElementType == PriceTableElementType.MachineOperation
                         || location.PriceTableElementType == PriceTableElementType.SpecialMachineOperation
                         || location.PriceTableElementType == PriceTableElementType.OriginalMachineOperation)
                    RpIsFilterMachineOperation.Value = true;
                else if (location.PriceTableElementType == PriceTableElementType.ConstructionPackage
                         || location.PriceTableElementType == PriceTableElementType.SpecialConstructionPackage
                         || location.PriceTableElementType == PriceTableElementType.OriginalConstructionPackage)
                    RpIsFilterConstruction.Value = true;
            }

            //検索を抜ける。前の検索をそのまま維持復帰させる機能はつけない。
            RejectSearch();
            // Run before the handlers are detached; the change to the search view flag and the
            // filter flags goes through the normal notifications.
            RejectCheckBox();

            // The selection handlers are detached so RefreshSelection can set year, orderer and
            // category in code without each assignment clearing and rebuilding the levels below.
            DaikaSentakuVM.RpSelectedPriceTableStandardYear.PropertyChanged
                -= RpSelectedPriceTableKindYear_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.PropertyChanged
                -= RpSelectedPriceTableOrdererCategory_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableStandardCategory.PropertyChanged
                -= RpSelectedPriceTableStandardCategory_PropertyChanged;
            RpSelectedBreadcrumbId.PropertyChanged
                -= RpSelectedBreadcrumbId_PropertyChanged;

            //表示するべき選択値の更新
            RefreshSelection(location);

            // Reattached only after the selection and the page are rebuilt, so the restore raises
            // no cascading refresh.
            DaikaSentakuVM.RpSelectedPriceTableStandardYear.PropertyChanged
                += RpSelectedPriceTableKindYear_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.PropertyChanged
                += RpSelectedPriceTableOrdererCategory_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableStandardCategory.PropertyChanged
                += RpSelectedPriceTableStandardCategory_PropertyChanged;
            RpSelectedBreadcrumbId.PropertyChanged
                += RpSelectedBreadcrumbId_PropertyChanged;
        }

        /// <summary>
        /// Returns false for a null location or when the construction has no unit price kind
        /// database. Original tables skip the year switch and are checked against the current
        /// standard. Otherwise the selected year is switched to the location's year first, and
        /// First throws if that year is not listed. The switch stays in effect even when the check
        /// then fails.
        /// </summary>
        private bool IsCheckEnableLocation(PriceTableLocationPathEntity location)
        {
            if (location == null)
                return false;
            if (!CoreContext.Construction.ExistsUnitPriceKindDB.Value)
                return false;
            if (location.PriceTableElementType.IsOriginalPriceTable())
                return IsCheck();

            if (DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value.Year != location.PriceTableStandardYear ||
                DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value.Month != location.PriceTableStandardMonth ||
                DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value.Revision != location.PriceTableStandardRevision)
            {
                //年度区分が違うと下位絞込は不可能なので変更
                DaikaSentakuVM.RpSelectedPriceTableStandardYear.Value = RpPriceTableStandardYears.First(x =>
                    x.Year == location.PriceTableStandardYear && x.Month == location.PriceTableStandardMonth && x.Revision == location.PriceTableStandardRevision);
                // The year is assigned while its handler is detached, so the standard is updated
                // here explicitly.
                SetSelectedPriceTableStandard();
            }


            return IsCheck();
            // A hierarchy group matches on year, month, revision, orderer code and standard
            // category code.
            bool IsEqualHierarchyGroup(PriceTableHierarchyGroupEntity x)
                => x.Year == location.PriceTableYear && x.Month == location.PriceTableMonth && x.Revision == location.PriceTableRevision &&
                   x.OrdererCategoryCode == location.PriceTableOrdererCategoryCode &&
                   x.StandardCategoryCode == location.PriceTableStandardCategoryCode;
            // An item matches on element type, price table code and target node.
            bool IsEqualHierarchy(PriceTableHierarchyInformationEntity x)
                => x.ElementType == location.PriceTableElementType && x.PriceTableCode == location.PriceTableCode &&
                   x.Node == location.TargetNode;
            // True only when the group exists under the current standard and contains the target
            // item.
            bool IsCheck()
            {
                var standard = GetCurrentPriceTableStandard();
                var hierarchyGroup = CoreContext.Construction.PriceTableAccessor.GetPriceTableHierarchyGroups(standard).FirstOrDefault(IsEqualHierarchyGroup);
                return hierarchyGroup != null && hierarchyGroup.HierarchyItems.Any(IsEqualHierarchy);
            }
        }

        /// <summary>
        /// Rebuilds each level from left to right, regenerating a list and then selecting the
        /// location's entry, with the handlers detached by the caller. First throws if a level
        /// lacks the expected entry. Nodes.Last() needs a non-empty path, which Search ensures by
        /// passing {0}. An invalid location shows a message and leaves the panel as it was.
        /// </summary>
        private void RefreshSelection(PriceTableLocationPathEntity location)
        {
            //上位単価表絞込 左から右へと検索していく

            //ピン設定された単価表が更新されていた場合、該当単価表は見られなくなり問題を生じる。
            //そのためのセーフティチェック
            if (!IsCheckEnableLocation(location))
            {
                //該当する項目がありませんでした。
                MessageBox.Show(App.PrivizoMainWindow, "データがありません。", "Privizo", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Both combo lists are emptied before regeneration so no entry from the previous
            // standard stays selectable.
            RpPriceTableOrdererCategories.Clear();
            RpPriceTableStandardCategories.Clear();

            ClearHierarchyCategories();
            InitializePaging();

            //---------------発注者区分---------------
            SetPriceTableOrdererCategories();
            var order = RpPriceTableOrdererCategories.First(x =>
                x.PriceTableYear == location.PriceTableYear
                && x.PriceTableMonth == location.PriceTableMonth
                && x.PriceTableRevision == location.PriceTableRevision
                && x.PriceTableOrdererCategoryCode == location.PriceTableOrdererCategoryCode);
            // Assigned before the categories are generated, because
            // SetPriceTableStandardCategories reads this selection.
            DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.Value = order;

            //---------------工種区分---------------
            SetPriceTableStandardCategories();
            var standard = RpPriceTableStandardCategories.First(x =>
                x.PriceTableYear == location.PriceTableYear
                && x.PriceTableMonth == location.PriceTableMonth
                && x.PriceTableRevision == location.PriceTableRevision
                && x.PriceTableOrdererCategoryCode == location.PriceTableOrdererCategoryCode
                && x.PriceTableStandardCategoryCode == location.PriceTableStandardCategoryCode);
            // Assigned before the hierarchy is built, because its entity is the root of every
            // hierarchy lookup below.
            DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value = standard;

            //---------------下位工種区分---------------
            //以下を包括するStandard
            var standardEntity = DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value.ToStandardCategoryEntity();
            //nodeが設定されているのに表示されない問題を解消
            if (location.Nodes.Any())
            {
                //桁足し。0指定でないと下層の子を無視する。  
                var nodes = new List<long> { 0 };
                nodes.AddRange(location.Nodes); //リストの一番最後に含まれるノードは代価表のノードなので無視する（はず
                SetAndSelectHierarchyCategories(standardEntity, nodes); //末端ノードまで
            }

            // The unit and date filters are switched off together with the master flag so the
            // restored table cannot be hidden.
            FilterSetting.IsFiltering.Value = false;
            FilterSetting.IsFliterUnit.Value = false;
            FilterSetting.IsFliterDate.Value = false;

            //---------------単価表項目(リスト)---------------
            //代価表リストは末端ノードの terminalノードは代価表のノードなので無視する（はず
            SetPriceTableItems(standardEntity, location.Nodes.Last());
            //代価表リトストスクロールバー・ページ移動補助 ページ設定(この時点で ScrollIntoView Event が発生)
            SetPage(targetNode: location.TargetNode); // <= は要らないかもしれないが、ページング情報と原単位データの再セットが必要
        }
        #endregion 単価選択画面から単価編輯画面へ行くにあたっての画面復元

        /// <summary>
        /// Assigned from outside and invoked with the first selected item when moving on to the
        /// detail view.
        /// </summary>
        public Action<PriceTableListItemViewModel> GoToPriceTableDetail { get; set; }
        /// <summary>
        /// Does nothing unless the view-level selection has a first item.
        /// </summary>
        public void On_RcNextView()
        {
            //画面遷移
            if (DaikaSentakuVM.RpViewListSelectedPriceTables.Value == null || DaikaSentakuVM.RpViewListSelectedPriceTables.Value.FirstOrDefault() == null)
                return;
            GoToPriceTableDetail(DaikaSentakuVM.RpViewListSelectedPriceTables.Value.First());
        }

        /// <summary>
        /// Repeats the enable rule: there must be a selection and every item in it must be
        /// original. Nothing is deleted unless the user answers Yes.
        /// </summary>
        public void On_RcDeleteButton()
        {
            if (DaikaSentakuVM.RpViewListSelectedPriceTables.Value == null
                || DaikaSentakuVM.RpViewListSelectedPriceTables.Value.Count() == 0
                || DaikaSentakuVM.RpViewListSelectedPriceTables.Value.Any(x => !x.IsOriginal))
                return;
            // The null case is already excluded by the guard, so count is at least 1 here.
            int count = DaikaSentakuVM.RpViewListSelectedPriceTables.Value == null ? 0 : DaikaSentakuVM.RpViewListSelectedPriceTables.Value.Count();
            // One item is named in the prompt; several are described by count, for example three
            // items give "選択中の3件のデータ".
            string prefix = count == 1 ? "<" + DaikaSentakuVM.RpViewListSelectedPriceTables.Value.First().PriceTableName + ">"
                : string.Format("選択中の{0}件のデータ", count);
            if (MessageBox.Show(App.PrivizoMainWindow, prefix + "を削除しますか？" + Environment.NewLine + "※削除したデータは元に戻せません。"
                , "確認", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Each selected table is deleted by its PriceTableCode, one record at a time.
                foreach (var priceTable in DaikaSentakuVM.RpViewListSelectedPriceTables.Value)
                {
                    OriginalPriceTableDBManager.DeleteRecord(new[] { priceTable.PriceTableCode });
                }

                // Run once after all deletions so the accessor reflects them, then the whole panel
                // is refreshed instead of patching the lists.
                CoreContext.Construction.PriceTableAccessor.Recreate();
                //パネルのリセット
                App.PrivizoMainWindow.RefreshPanelDaikaSentaku();
            }
        }
        #endregion リスト項目クリック

        #region DataGridEnterDownEvent
        /// <summary>
        /// Assigned from outside and receives every selected item, not only the first.
        /// </summary>
        public Action<IEnumerable<PriceTableListItemViewModel>> DataGridEnterDownAction { get; set; }
        /// <summary>
        /// Enter does nothing with an empty or null selection.
        /// </summary>
        public void DataGridEnterDown()
        {
            if(DaikaSentakuVM.RpViewListSelectedPriceTables.Value != null && DaikaSentakuVM.RpViewListSelectedPriceTables.Value.Any())
            DataGridEnterDownAction(DaikaSentakuVM.RpViewListSelectedPriceTables.Value);
        }
        #endregion DataGridEnterDownEvent

        #region Design Time
        private void SetDesignDummyData()
        {
        }
        #endregion Design Time

        #region IDisposable Support
        /// <summary>
        /// Cancels and disposes any running search source, replaces the scroll request so the old
        /// instance is no longer used, disposes the paging command and detaches the handlers on the
        /// shared view model and the recent-use stack.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            //検索中なら中断
            CancellationTokenSource?.Cancel();
            CancellationTokenSource?.Dispose();
            ScrollToSelectedRowRequest = new InteractionRequest<Confirmation>();
            RcSetPageInformation.Dispose();
            DaikaSentakuVM.RpSelectedPriceTableStandardYear.PropertyChanged -= RpSelectedPriceTableKindYear_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableOrdererCategory.PropertyChanged
                -= RpSelectedPriceTableOrdererCategory_PropertyChanged;
            DaikaSentakuVM.RpSelectedPriceTableStandardCategory.PropertyChanged
                -= RpSelectedPriceTableStandardCategory_PropertyChanged;
            DaikaSentakuVM.RpSearchSelectedPriceTables.PropertyChanged
                -= RpSearchSelectedPriceTables_PropertyChanged;
            PriceTableRecentStackOrderer.RecentItemChanged -= PriceTableRecentStackOrderer_RecentItemChanged;
        }
        /// <summary>
        /// Runs the full cleanup through Dispose(true).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion IDisposable Support
    }
}
