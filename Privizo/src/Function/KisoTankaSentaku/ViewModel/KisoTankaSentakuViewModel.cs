/*
 * Drives the basic unit price picker: it builds the category list, opens one list box per
 * hierarchy level as the user drills down, and loads the prices under the deepest chosen node into
 * pages of 100 rows. Changing the category resets paging and rebuilds the root level, while
 * returning from the search result view can jump straight to a located price by rebuilding the
 * whole path. SelectedItemList, the list boxes, the price list and the paging values are shared
 * state that SetHierarchyCategories, RefreshSelection and SetPage keep in step. In material mode
 * the category list is narrowed, and chosen prices are registered under the condition given to
 * StarMaterialSelect.
 */
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.StackData;
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Privizo.Common.Utility;

namespace Privizo.Function.KisoTankaSentaku.ViewModel
{
    internal class KisoTankaSentakuViewModel : KisoTankaSentakuViewModelBase
    {
        public ReactivePropertySlim<BasicUnitPriceCategoryListItemViewModel> RpSelectedBasicUnitPriceCategory { get; } = new ReactivePropertySlim<BasicUnitPriceCategoryListItemViewModel>();

        /// <summary>
        /// One list box per opened hierarchy level; root items are created with level 1 and sit at
        /// index 0, so a box's index is its items' level minus one.
        /// </summary>
        public ReactivePropertySlim<ObservableCollection<HierarchyCategoryListBox>> RpHierarchyCategoryListBoxs { get; } = new ReactivePropertySlim<ObservableCollection<HierarchyCategoryListBox>>(new ObservableCollection<HierarchyCategoryListBox>());

        /// <summary>
        /// Path of chosen hierarchy items from the root down; SetHierarchyCategories and
        /// ShowFilterEditWindow treat its last entry as the deepest selected node, and
        /// RefreshSelection rebuilds it from a location.
        /// </summary>
        public List<HierarchyCategoryItem> SelectedItemList { get; } = new List<HierarchyCategoryItem>();

        public ReactivePropertySlim<BasicUnitPriceDataModel> RpSelectedBasicUnitPrice { get; } = new ReactivePropertySlim<BasicUnitPriceDataModel>();

        /// <summary>
        /// DistinctUntilChanged means the view is only notified when the visibility actually flips.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsKisoSentakuVisible { get; } = new ReactivePropertySlim<bool>(true, ReactivePropertyMode.DistinctUntilChanged);

        public KisoTankaSentakuViewModel() : base()
        {
            // In the designer the constructor stops here, so no price data is read and no handlers
            // are attached.
            if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject())) return;
            SetBasicUnitPriceCategories();
            RpSelectedBasicUnitPriceCategory.PropertyChanged += this.RpSelectedBasicUnitPriceCategory_PropertyChanged;
            this.RpSearchManager.Value.RpViewType.PropertyChanged += RpViewType_PropertyChanged;
        }

        /// <summary>
        /// Any change of category drops the current page and reopens the hierarchy from its root
        /// level.
        /// </summary>
        private void RpSelectedBasicUnitPriceCategory_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            this.InitializePaging();
            this.SetRootHierarchyCategories();
        }

        private void SetBasicUnitPriceCategories()
        {
            var basicUnitPriceHierarchyCategories = CoreContext.Construction.BasicUnitPriceAccessor.BasicUnitPriceHierarchyCategories;
            var basicUnitPriceInformations = CoreContext.Construction.BasicUnitPriceAccessor.BasicUnitPrices;
            // In material mode the registration category is excluded and each remaining category
            // is kept only when its first matching price has one of the listed types.
            if (this.RpIsSelectDaikaMaterial.Value)
            {
                var targetCategoryList = new List<BasicUnitPriceHierarchyCategoryEntity>();
                basicUnitPriceHierarchyCategories = basicUnitPriceHierarchyCategories.Where(x => x.BasicUnitPriceCategoryCode != RegistrationBasicUnitPriceConstant.CategoryCode);
                foreach (var ctgy in basicUnitPriceHierarchyCategories)
                {
                    // A category with no matching price falls back to Memo, which the switch
                    // rejects, so such categories are dropped.
                    var type = basicUnitPriceInformations.FirstOrDefault(x => x.BasicUnitPriceHierarchyCategoryType == ctgy.BasicUnitPriceHierarchyCategoryType &&
                                                                              x.BasicUnitPriceYear == ctgy.BasicUnitPriceYear &&
                                                                              x.BasicUnitPriceMonth == ctgy.BasicUnitPriceMonth &&
                                                                              x.BasicUnitPriceRevision == ctgy.BasicUnitPriceRevision &&
                                                                              x.BasicUnitPriceCategoryCode == ctgy.BasicUnitPriceCategoryCode)?.BasicUnitPriceType ?? BasicUnitPriceType.Memo;
                    var isOk = type switch
                    {
                        BasicUnitPriceType.BasicUnitPrice => true,
                        BasicUnitPriceType.Loss => true,
                        BasicUnitPriceType.LaborCost => true,
                        BasicUnitPriceType.RentMachine => true,
                        BasicUnitPriceType.RentMaterial => true,
                        BasicUnitPriceType.MachineLoss => true,
                        BasicUnitPriceType.Material => true,
                        _ => false
                    };

                    if (isOk)
                    {
                        targetCategoryList.Add(ctgy);
                    }
                }
                basicUnitPriceHierarchyCategories = targetCategoryList;
            }
            this.RpBasicUnitPriceCategories.Value = basicUnitPriceHierarchyCategories.Select(x => new BasicUnitPriceCategoryListItemViewModel(x.BasicUnitPriceHierarchyCategoryType, x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision, x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName, true)).ToArray();
        }

        internal void SetRootHierarchyCategories()
        {
            this.RpHierarchyCategoryListBoxs.Value.Clear();

            // With no category selected the hierarchy stays empty after the clear above.
            if (this.RpSelectedBasicUnitPriceCategory.Value is not BasicUnitPriceCategoryListItemViewModel targetCategory) return;

            if (targetCategory.HasChild)
            {
                // Node 0 is used as the parent when asking for the top level, and those items get
                // level 1.
                var items = this.GetHierarchyCategoryItems(targetCategory, 0, 1);

                if (items.Any())
                {
                    var rootHierarchyCategoryListBox = new HierarchyCategoryListBox(items);
                    this.RpHierarchyCategoryListBoxs.Value.Add(rootHierarchyCategoryListBox);
                }
            }
        }

        internal void SetHierarchyCategories()
        {
            // Drops every list box at or below the newly chosen level before opening its children;
            // e.g. picking a level 1 item with three boxes open removes indexes 2 and 1, keeps the
            // root box, and the children are then added as level 2 at index 1. SelectedItemList
            // must not be empty here, since Last() throws on an empty list.
            for (var i = this.RpHierarchyCategoryListBoxs.Value.Count - 1; i >= this.SelectedItemList.Last().Level; i--)
            {
                this.RpHierarchyCategoryListBoxs.Value.RemoveAt(i);
            }

            if (this.RpSelectedBasicUnitPriceCategory.Value is not BasicUnitPriceCategoryListItemViewModel targetCategory) return; //選択品目がない場合

            var item = this.SelectedItemList.Last();
            // The children of the chosen node become the next level; a leaf yields nothing and no
            // new box is added.
            var items = this.GetHierarchyCategoryItems(targetCategory, item.Node, item.Level + 1);

            if (items.Any())
            {
                var hierarchyCategoryListBox = new HierarchyCategoryListBox(items);
                this.RpHierarchyCategoryListBoxs.Value.Add(hierarchyCategoryListBox);
            }

            // Prices are listed for the chosen node even when it has children, and the view
            // returns to the first page.
            this.SetBasicUnitPriceItems(targetCategory, item.Node);
            SetPage();
        }

        private IEnumerable<HierarchyCategoryItem> GetHierarchyCategoryItems(BasicUnitPriceCategoryListItemViewModel targetCategory, long node, int level)
        {
            var categoryType = targetCategory.HierarchyCategoryType;
            var category = targetCategory.ToBasicUnitPriceCategoryEntity();
            // Each result carries whether it has children, which the new item keeps so the view
            // can tell leaves from branches.
            return CoreContext.Construction.BasicUnitPriceAccessor.GetCategoryHierarchies(categoryType, category, node).Select(((BasicUnitPriceHierarchyInformationEntity category, bool hasChild) x) => new HierarchyCategoryItem(level, x.category.ParentNode, x.category.Node, x.category.CategoryName, x.hasChild)).ToArray();
        }

        public void SetBasicUnitPriceItems(BasicUnitPriceCategoryListItemViewModel targetCategory, long node)
        {
            var categoryType = targetCategory.HierarchyCategoryType;
            var category = targetCategory.ToBasicUnitPriceCategoryEntity();
            var list = CoreContext.Construction.BasicUnitPriceAccessor.GetBasicUnitPriceList(categoryType, category, node).ToArray();
            // The raw list is passed through the search manager's current filter, so what is shown
            // depends on the filter settings at load time.
            this.RpBasicUnitPrices.Value = this.RpSearchManager.Value.GetFilteredBasicUnitPrices(list);
            this.RpIsListEmpty.Value = !this.RpBasicUnitPrices.Value.Any();
        }

        protected override void SearchKisoTanka()
        {
            // ToArray hands the search a copy of the current path, so later changes to
            // SelectedItemList do not affect it.
            this.RpSearchManager.Value.GoSearch(this.RpSearchWord.Value, this.RpSelectedBasicUnitPriceCategory.Value, this.SelectedItemList.ToArray());
        }

        protected override void ClearSearchWord()
        {
            this.RpSearchWord.Value = string.Empty;
        }

        protected override void ShowFilterEditWindow()
        {
            var result = this.RpSearchManager.Value.ShowFilterSelectView();
            // Only a confirmed dialog reloads, and only when a category and at least one level are
            // chosen; the list restarts at page 0.
            if (result == true)
            {
                if (this.RpSelectedBasicUnitPriceCategory.Value != null && this.SelectedItemList.Any())
                {
                    SetBasicUnitPriceItems(this.RpSelectedBasicUnitPriceCategory.Value, this.SelectedItemList.Last().Node);
                    SetPage();
                }
            }
        }

        /// <summary>
        /// Fired when the search manager switches between the selection view and the search result
        /// view.
        /// </summary>
        private void RpViewType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (this.RpSearchManager.Value.RpViewType.Value)
            {
                case SearchManager.TypeView.KISOTANKA_SENTAKU:
                    this.RpIsKisoSentakuVisible.Value = true;
                    this.RpSearchWord.Value = this.RpSearchManager.Value.RpSearchWord.Value;
                    // A price picked in the result view is located in the hierarchy and selected
                    // here.
                    var bup = this.RpSearchManager.Value.ExitSelectBasicUnitPrice;
                    if (bup != null)
                    {
                        var priceCategory = new BasicUnitPriceCategoryEntity(bup.Year, bup.Month, bup.Revision, bup.PriceCategoryCode);
                        var locationList = Privizo.Model.Location.Utilities.LocationUtility.GetBasicUnitPriceLocation(CoreContext.Construction, bup.HierarchyCategoryType, priceCategory, bup.BasicUnitPriceCode) ?? throw new Exception();
                        // Only path nodes with a positive value are kept.
                        var nodes = locationList.Nodes.Where(x => x.Node.Value > 0).ToList();
                        // Take(IndexOf(LastOrDefault()) + 1) passes the nodes up to the first
                        // position equal to the last element; for an empty list IndexOf gives -1,
                        // so Take(0) passes nothing.
                        this.RefreshSelectionByLocation(new Privizo.Model.Location.Entities.BasicUnitPriceLocationPathEntity(locationList.HierarchyCategoryType!.Value, locationList.BasicUnitPriceYear!.Value, locationList.BasicUnitPriceMonth!.Value, locationList.BasicUnitPriceRevision!.Value, locationList.BasicUnitPriceCategoryCode!.Value, locationList.BasicUnitPriceCode!.Value, nodes.Take(nodes.IndexOf(nodes.LastOrDefault()) + 1).Select(x => x.Node!.Value), locationList.TargetNode!.Value));
                    }
                    break;
                case SearchManager.TypeView.KISOTANKA_KENSAKUKEKKA:
                    this.RpIsKisoSentakuVisible.Value = false;
                    break;
                default:
                    // Any view type other than the two handled ones throws.
                    throw new Exception();
            }
        }

        /// <summary>
        /// Shows one page of 100 rows. When targetNode is non-zero and found, the page holding it
        /// is chosen and that row is selected; otherwise the first row of targetPageIndex is
        /// selected.
        /// </summary>
        protected override void SetPage(int targetPageIndex = 0, long targetNode = 0)
        {
            if (this.RpBasicUnitPrices.Value == null || this.RpBasicUnitPrices.Value.Any() == false)
            {
                InitializePaging();
                // With nothing to show, paging is reset and the empty flag follows whether any
                // level is selected.
                RpIsListEmpty.Value = this.SelectedItemList.Any();
                return;
            }

            var allItemCount = this.RpBasicUnitPrices.Value.Count();
            this.RpBasicUnitPriceCount.Value = allItemCount;

            // Page count, not a zero-based index: 250 items give (249 / 100) + 1 = 3 pages, so
            // valid indexes are 0 to 2.
            var maxPageIndex = (allItemCount - 1) / DisplayTableCount + 1;

            // This check uses the index as passed, before a target node can reset it to 0 below.
            if (targetPageIndex < 0 || targetPageIndex >= maxPageIndex)
            {
                throw new Exception($"指定ページ無し {targetPageIndex}page");
            }

            // When both a page and a node are given the node wins.
            if (targetPageIndex != 0 && targetNode != 0)
            {
                targetPageIndex = 0;
            }

            // Ordering happens before slicing, so page boundaries and the node search below follow
            // this order.
            var orderedItems = BasicUnitPriceRecentStackOrderer.GetOrderedItems(this.RpBasicUnitPrices.Value!, true);

            var countFrom = 1;
            // The From and To counts are 1-based for display: page 2 of 250 items shows 201 to
            // 250.
            var countTo = Math.Min(allItemCount, DisplayTableCount);
            if (targetPageIndex != 0)
            {
                countFrom = (targetPageIndex * DisplayTableCount) + 1;
                countTo = Math.Min(allItemCount, (targetPageIndex + 1) * DisplayTableCount);
            }
            else if (targetNode != 0)
            {
                // Pairs each ordered item with its position; when no item matches, the default
                // tuple has a null item.
                var node = orderedItems.Select((x, i) => (x, i)).FirstOrDefault(x => x.x.BasicUnitPrice.Node == targetNode);
                if (node.x != null)
                {
                    // An item at position 150 lands on page 150 / 100 = 1, shown as 101 to 200.
                    targetPageIndex = node.i / DisplayTableCount;
                    countFrom = (targetPageIndex * DisplayTableCount) + 1;
                    countTo = Math.Min(allItemCount, (targetPageIndex + 1) * DisplayTableCount);
                }
                else
                {
                    // An unknown node falls back to the first row of page 0.
                    targetNode = 0;
                }
            }

            this.RpCurrentPageIndex.Value = targetPageIndex;
            this.RpBasicUnitPriceCountFrom.Value = countFrom;
            this.RpBasicUnitPriceCountTo.Value = countTo;
            // Counts are 1-based, so any page after the first starts above 100.
            this.RpHasPreviousList.Value = countFrom > DisplayTableCount;
            this.RpHasNextList.Value = countTo < allItemCount;
            this.RpDisplayBasicUnitPrices.Value = orderedItems.Skip(targetPageIndex * DisplayTableCount).Take(DisplayTableCount).Select(x => new BasicUnitPriceDataModel(x)).ToArray();
            SetIsUnusedRegistrationBasicUnitPriceParam();

            if (targetNode != 0)
            {
                // The target was found in the same ordered list and its page was taken from that
                // position, so First finds it on this page.
                this.RpSelectedBasicUnitPrice.Value = this.RpDisplayBasicUnitPrices.Value.First(x => x.Node == targetNode);
            }
            else
            {
                this.RpSelectedBasicUnitPrice.Value = this.RpDisplayBasicUnitPrices.Value.First();
            }

            // Asks the view to scroll the selected row into sight.
            this.ScrollToSelectedRowRequest.Raise(null);
        }

        /// <summary>
        /// Stores the price table, condition and condition item that AddDaikaMaterial later
        /// registers under, loads the codes already registered for them, then rebuilds the category
        /// list so it reflects material mode.
        /// </summary>
        public void StarMaterialSelect(string priceTableCode, string conditionCode, string conditionItemCode)
        {
            this.RpMaterialTargetInfo.Value = (priceTableCode, conditionCode, conditionItemCode);
            this.RegistedMaterialList = Privizo.Model.OriginalMaterial.OriginalMaterialDBManager.Select(priceTableCode, conditionCode, conditionItemCode).Select(x => x.BasicUnitPriceCode);

            this.SetBasicUnitPriceCategories();
        }

        protected override void AddDaikaMaterial()
        {
            // Nothing is registered or closed when no rows are selected.
            var selectedItems = this.RpSelectedBasicUnitPrices.Value;
            if (selectedItems != null)
            {
                var (priceTableCode, conditionCode, conditionItemCode) = this.RpMaterialTargetInfo.Value;
                Privizo.Model.OriginalMaterial.OriginalMaterialDBManager.Regist(priceTableCode, conditionCode, conditionItemCode, selectedItems);
                // The window closes only after registration returns.
                WindowClose.Invoke();
            }
        }

        public void RefreshSelectionByLocation(Privizo.Model.Location.Entities.BasicUnitPriceLocationPathEntity location)
        {
            // The category handler is detached while the selection is rebuilt, because setting the
            // category in RefreshSelection would otherwise reset paging and clear the list boxes
            // being rebuilt.
            this.RpSelectedBasicUnitPriceCategory.PropertyChanged -= this.RpSelectedBasicUnitPriceCategory_PropertyChanged;
            if (this.RpSearchManager.Value.RpViewType.Value == SearchManager.TypeView.KISOTANKA_KENSAKUKEKKA)
            {
                // Leaves the search result view before the location is applied.
                this.RpSearchManager.Value.ExitSearch();
            }

            RefreshSelection(location);
            this.RpSelectedBasicUnitPriceCategory.PropertyChanged += this.RpSelectedBasicUnitPriceCategory_PropertyChanged;
        }

        /// <summary>
        /// False when the location is null, when the unit price kind database is absent, or when no
        /// hierarchy row matches all seven location keys including the target node.
        /// </summary>
        private bool IsCheckEnableLocation(Privizo.Model.Location.Entities.BasicUnitPriceLocationPathEntity location)
        {
            if (location == null)
                return false;

            if (CoreContext.Construction.ExistsUnitPriceKindDB.Value == false)
                return false;

            return CoreContext.Construction.BasicUnitPriceAccessor.BasicUnitPriceHierarchies.Any((x) =>
                (x.BasicUnitPriceHierarchyCategoryType == location.HierarchyCategoryType) &&
                (x.BasicUnitPriceYear == location.BasicUnitPriceYear) &&
                (x.BasicUnitPriceMonth == location.BasicUnitPriceMonth) &&
                (x.BasicUnitPriceRevision == location.BasicUnitPriceRevision) &&
                (x.BasicUnitPriceCategoryCode == location.BasicUnitPriceCategoryCode) &&
                (x.BasicUnitPriceCode == location.BasicUnitPriceCode) &&
                (x.Node == location.TargetNode));
        }

        private void RefreshSelection(Privizo.Model.Location.Entities.BasicUnitPriceLocationPathEntity location)
        {
            if (!IsCheckEnableLocation(location))
            {
                // An unknown location leaves the current selection untouched and only shows a
                // message.
                MessageBox.Show(App.PrivizoMainWindow, "データがありません。", "Privizo", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            this.RpHierarchyCategoryListBoxs.Value.Clear();
            this.SelectedItemList.Clear();

            InitializePaging();

            // First throws when the current category list has no entry with the location's year,
            // month, revision and category code.
            BasicUnitPriceCategoryListItemViewModel? targetCategory = this.RpBasicUnitPriceCategories.Value.First(x => (x.BasicUnitPriceYear == location.BasicUnitPriceYear) && (x.BasicUnitPriceMonth == location.BasicUnitPriceMonth) && (x.BasicUnitPriceRevision == location.BasicUnitPriceRevision) && (x.BasicUnitPriceCategoryCode == location.BasicUnitPriceCategoryCode));
            this.RpSelectedBasicUnitPriceCategory.Value = targetCategory;

            var level = 0;

            var nodeList = location.Nodes.ToList();
            // Node 0 is put first so the root level is fetched as well; each node's children get
            // the next level number, starting at 1.
            nodeList.Insert(0, 0);
            // Levels whose query returns nothing are dropped; in each remaining level the first
            // item whose node is on the location path becomes the selected item, or null when none
            // is.
            var tmpData = nodeList.Select(x => this.GetHierarchyCategoryItems(targetCategory, x, ++level)).Where(x => x.Any()).ToArray().Select(x => (x, x.FirstOrDefault(y => location.Nodes.Contains(y.Node)))).ToArray();
            this.RpHierarchyCategoryListBoxs.Value.AddRange(tmpData.Select(x => new HierarchyCategoryListBox(x.x, x.Item2)));
            // Levels with no selected item add a list box but no path entry.
            this.SelectedItemList.AddRange(tmpData.Select(x => x.Item2).OfType<HierarchyCategoryItem>());

            if (!this.SelectedItemList.Any()) throw new Exception();

            // All filters are switched off before loading, since SetBasicUnitPriceItems passes the
            // list through the search manager's filter and SetPage looks for the target node among
            // the loaded rows.
            this.RpSearchManager.Value.FilterSetting.IsFiltering.Value = false;
            this.RpSearchManager.Value.FilterSetting.IsFliterUnit.Value = false;
            this.RpSearchManager.Value.FilterSetting.IsFliterDate.Value = false;
            this.SetBasicUnitPriceItems(targetCategory, this.SelectedItemList.Last().Node);
            SetPage(targetNode: location.TargetNode);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the search manager handler is detached here; the category handler is
                // attached to this object's own property.
                this.RpSearchManager.Value.RpViewType.PropertyChanged -= RpViewType_PropertyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
