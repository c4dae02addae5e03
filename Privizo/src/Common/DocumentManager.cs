/*
 * Keeps one document tab per window: a docked ToolWindow that is also registered as a Prism
 * region, whose name starts with DocumentTabNamePrefix. Each Navigate* method works out which
 * stack rows to show and select, writes them to Construction.RpDisplayStackId and
 * RpSelectedStackId, then calls Navigate. Navigate records the document kind, clears the copy and
 * remove handlers when leaving a classification view, asks the region manager to navigate,
 * rebuilds the context menus and refocuses the grid. The tab is created on demand the first time a
 * navigation finds no document region. The RowHolder and the popup holder are static state shared
 * by all callers and are reset when the tab is cleared or rebuilt.
 */
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.DataGrid;
using ActiproSoftware.Windows.Controls.Docking;
using Prism.Common;
using Prism.Regions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Function.Popup.Wrapper;
using Privizo.Pages.Stack.ClassificationType.View;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Pages.Stack.HierarchicalType.View;
using Privizo.Pages.Stack.HierarchicalType.ViewModel;
using Privizo.Types;
using Privizo.View;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Privizo.Common
{
    public static class DocumentManager
    {
        /// <summary>
        /// All lookups match document tool windows and regions with StartsWith on this prefix, so
        /// any window or region whose name begins with it counts as the document.
        /// </summary>
        public const String DocumentTabNamePrefix = "CtlTab";
        private const String HomeView = "HomeView";
        private const String ClassificationView = "ClassificationTypeView";
        private const String ConstructionPackageView = "ClassificationTypeForConstructionPackageView";
        private const String HierarchicalView = "HierarchicalTypeView";
        private const String ExpenseDetailsView = "ExpenseDetailsView";

        private static MainWindow MainWindow
            => App.PrivizoMainWindow;

        private static RowHolder LocalRowHolder
        {
            get;
            set;
        }

        /// <summary>
        /// Throws until AddDocumentTab has run once; that method disposes the previous holder and
        /// builds a new one for every new tab.
        /// </summary>
        public static RowHolder RowHolder
            => LocalRowHolder ?? throw new Exception("行ViewModel保持クラスが未初期化");

        private static IRegionManager PrivizoRegionManager
            => App.PrivizoRegionManager;

        private static ConstructionEntity Construction
            => App.RpConstructionManager.Value.Construction;

        private static StackManager StackManager
            => App.RpConstructionManager.Value.StackManager;

        /// <summary>
        /// Every popup property goes through GetPopupInstance, so the first access after
        /// ClearDocumentTab or ClearPopupInstance builds a new PopupInstanceHolder with new popups.
        /// </summary>
        public static IconPopup IconPopup
            => GetPopupInstance().IconPopup;

        public static StackAreaPopup StackAreaPopup
            => GetPopupInstance().StackAreaPopup;

        public static ExpenseKindAggregatePopup ExpenseKindAggregatePopup
            => GetPopupInstance().ExpenseKindAggregatePopup;

        public static CorrectionPopup CorrectionPopup
            => GetPopupInstance().CorrectionPopup;

        public static SundryExpenseKindPopup SundryExpensePopup
            => GetPopupInstance().SundryExpensePopup;

        public static MemoPopup MemoPopup
            => GetPopupInstance().MemoPopup;

        public static UnknownPopup UnknownPopup
            => GetPopupInstance().UnknownPopup;

        public static KeywordComplementPopup KeywordPopup
            => GetPopupInstance().KeywordPopup;

        public static UnitSelectPopup UnitSelectPopup
            => GetPopupInstance().UnitSelectPopup;

        private static PopupInstanceHolder PopupInstance
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the document ToolWindow, docks it, and registers it as a region under the same
        /// unique name, which it returns. Callers pass that name to RequestNavigate.
        /// </summary>
        public static String AddDocumentTab(String title)
        {
            // A null, empty or whitespace title throws, including the String.Empty that
            // GetCurrentDocumentTabName passes when it has no title.
            if (String.IsNullOrWhiteSpace(title))
            {
                throw new ArgumentException();
            }

            LocalRowHolder?.Dispose();
            // The new holder is given NavigateToStackViewByRefreshing, so the callback always
            // refers to the current tab's navigation.
            LocalRowHolder = new RowHolder(NavigateToStackViewByRefreshing);

            // The "N" format gives 32 hex digits with no hyphens, so the name is a single
            // identifier made of the prefix plus the GUID.
            var tabName = DocumentTabNamePrefix + Guid.NewGuid().ToString("N");

            var newToolWindow = new ToolWindow(MainWindow.CtlDockSite_MainViewFull)
            {
                Name = tabName,
                Title = title,
                CanAttach = true,
                CanAutoHide = false,
                CanBecomeDocument = true,
                CanClose = true,
                CanDock = false,
                CanDragTab = true,
                HasOptionsButton = false,
                HasTitleBar = true,
                HorizontalAlignment = HorizontalAlignment.Stretch,
            };

            var isEmpty = false;
            // If the MDI host holds no TabbedMdiContainer yet, one is created. Only in that case
            // does the window get docked explicitly below.
            if (!(MainWindow.CtlTbdMdiHost.Child is TabbedMdiContainer tabHost))
            {
                isEmpty = true;
                tabHost = new TabbedMdiContainer();
                MainWindow.CtlTbdMdiHost.Child = tabHost;
            }

            // When a container already existed, a second document window is refused, which keeps
            // only one document tab at a time.
            if (!isEmpty)
            {
                if (MainWindow.CtlDockSite_MainViewFull.ToolWindows
                    .Any(x => x.Name.StartsWith(DocumentTabNamePrefix)))
                {
                    throw new Exception("Documentタブが複数存在することが想定されていません。");
                }
            }

            if (isEmpty)
            {
                newToolWindow.Dock(MainWindow.CtlTbdMdiHost.Child as IDockTarget, Side.Right);
            }
            newToolWindow.Activate();

            RegionManager.SetRegionName(newToolWindow, tabName);
            RegionManager.SetRegionManager(newToolWindow, PrivizoRegionManager);
            // Updating regions now makes the new region known to the region manager before this
            // method returns, so a RequestNavigate to tabName right after can find it.
            RegionManager.UpdateRegions();

            return tabName;
        }

        /// <summary>
        /// Removes the document windows and regions, and disposes the row holder and every view and
        /// view model in those regions that implement IDisposable. Popup references are dropped, so
        /// the next popup access creates new ones.
        /// </summary>
        public static void ClearDocumentTab()
        {
            Action<IDisposable> callDispee = n => n.Dispose();
            PopupInstance = null;
            LocalRowHolder?.Dispose();
            var dockSite = MainWindow.CtlDockSite_MainViewFull;
            // ToArray takes a snapshot because the loop removes items from the same ToolWindows
            // collection.
            foreach (var toolWindow in dockSite.ToolWindows.Where(x => x.Name.StartsWith(DocumentTabNamePrefix)).ToArray())
            {
                _ = dockSite.ToolWindows.Remove(toolWindow);
                toolWindow.Close();
                toolWindow.Destroy();
            }
            // Regions are removed by name before their views are disposed and deactivated, again
            // over a snapshot.
            foreach (var region in PrivizoRegionManager.Regions.Where(x => x.Name.StartsWith(DocumentTabNamePrefix)).ToArray())
            {
                _ = PrivizoRegionManager.Regions.Remove(region.Name);
                if (region.Views != null)
                {
                    foreach (var view in region.Views)
                    {
                        MvvmHelpers.ViewAndViewModelAction<IDisposable>(view, callDispee);
                        region.Deactivate(view);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the type name of the first active view, which is matched against the view-name
        /// constants. Returns String.Empty when there is no document region or no active view.
        /// </summary>
        public static String GetCurrentDocumentViewName()
            => GetCurrentDocumentRegion()?.ActiveViews.FirstOrDefault()?.GetType().Name ?? String.Empty;

        public static Control GetCurrentDocumentView()
            => GetCurrentDocumentRegion()?.ActiveViews.FirstOrDefault() as Control;

        public static ToolWindow GetDocumentTabToolWindow()
        {
            return MainWindow.CtlDockSite_MainViewFull
                .ToolWindows.FirstOrDefault(x => x.Name.StartsWith(DocumentTabNamePrefix));
        }

        public static Boolean ExistsAnyDocument()
            => PrivizoRegionManager.Regions.Any(x => x.Name.StartsWith(DocumentTabNamePrefix));

        /// <summary>
        /// If no document region exists yet, a tab is created using the "Title" navigation
        /// parameter as its title.
        /// </summary>
        private static String GetCurrentDocumentTabName(NavigationParameters param = null)
        {
            var region = GetCurrentDocumentRegion();
            return region?.Name
                ?? AddDocumentTab(param?.FirstOrDefault(x => x.Key == "Title").Value.ToString()
                ?? String.Empty);
        }

        /// <summary>
        /// Returns null when no document region exists, and throws if more than one does.
        /// </summary>
        private static IRegion GetCurrentDocumentRegion()
        {
            var regions = PrivizoRegionManager.Regions
                .Where(x => x.Name.StartsWith(DocumentTabNamePrefix))
                .ToArray();
            if (regions.Count() > 1)
            {
                throw new Exception("Documentタブが複数存在することが想定されていません。");
            }

            return regions.FirstOrDefault();
        }

        /// <summary>
        /// Picks the title (parent) and detail (selected) row for a stack. The root maps to itself
        /// for both. A stack whose parent is an area unit-price detail under a construction package
        /// gets (package, detail); for example, D under P under package C yields (C, P). Any other
        /// stack yields (parent, itself).
        /// </summary>
        public static (StackIdElement currentTitleId, StackIdElement currentDetailId) GetValidUpperLevelIds(StackIdElement currentTitleId)
        {
            var currentStackNode = Construction.StackNodes.GetStackNode(currentTitleId);
            var currentUpperStackNode = currentStackNode.Stack is RootStackEntity
                ? null
                : Construction.StackNodes.GetStackNode(currentStackNode.ParentStackId);
            var currentUpperUpperStackNode = currentUpperStackNode == null || currentUpperStackNode.Stack is RootStackEntity
                ? null
                : Construction.StackNodes.GetStackNode(currentUpperStackNode.ParentStackId);

            var currentStack = currentStackNode.Stack;
            var currentUpperStack = currentUpperStackNode?.Stack;
            var currentUpperUpperStack = currentUpperUpperStackNode?.Stack;

            return currentStack switch
            {
                RootStackEntity => (currentStackNode.Stack.StackId, currentStackNode.Stack.StackId),
                _ when currentUpperStack is IConstructionPackageDetailEstimateAreaUnitPriceStack && currentUpperUpperStack is IConstructionPackageStackCore => (currentUpperUpperStackNode.Stack.StackId, currentUpperStackNode.Stack.StackId),
                _ => (currentUpperStackNode.Stack.StackId, currentStackNode.Stack.StackId),
            };
        }

        /// <summary>
        /// A new title that has no children is itself the detail. Otherwise the child that matches
        /// currentTitleId or one of its ancestors is chosen, and newTitleId is used when none
        /// matches.
        /// </summary>
        public static StackIdElement GetValidNewDetailId(StackIdElement newTitleId, StackIdElement currentTitleId)
        {
            var children = Construction.StackNodes.GetChildStacks(newTitleId);
            if (!children.Any())
            {
                return newTitleId;
            }
            return ExtractSameStack(children, currentTitleId)
                ?? newTitleId;
        }

        /// <summary>
        /// Walks up from sourceId one parent at a time until some ancestor is among children. For
        /// example, with children [A, B] and a source whose parent is B, the result is B. The root
        /// is still compared; the walk returns null only after the root fails to match.
        /// </summary>
        internal static StackIdElement ExtractSameStack(System.Collections.Generic.IEnumerable<BaseStackEntity> children, StackIdElement sourceId)
        {
            // Compares the underlying StackId values, not the element references.
            var same = children.FirstOrDefault(x => x.StackId.Value == sourceId.Value);
            if (same != null)
            {
                return same.StackId;
            }
            else
            {
                var parentStackNode = Construction.StackNodes.GetStackNode(sourceId);
                if (!(parentStackNode.Stack is RootStackEntity))
                {
                    return ExtractSameStack(children, parentStackNode.ParentStackId);
                }
            }
            return null;
        }

        /// <summary>
        /// A branch stack is both title and selected row. Any other stack goes through
        /// GetValidUpperLevelIds.
        /// </summary>
        public static (StackIdElement currentTitleId, StackIdElement currentDetailId) GetValidAnyLevelIds(StackIdElement targetId)
        {
            var targetStack = Construction.StackNodes.GetStack(targetId);
            if (targetStack is BranchStackEntity)
            {
                return (targetId, targetId);
            }
            else
            {
                return GetValidUpperLevelIds(targetId);
            }
        }

        /// <summary>
        /// True for the root and for classifications that are not lower classifications; false for
        /// every other stack type.
        /// </summary>
        internal static Boolean NotHasSummary(IBaseStack stack)
        {
            return stack switch
            {
                RootStackEntity => true,
                ClassificationStackEntity => !((IClassificationStack)stack).IsLowerClassification.Value,
                _ => false,
            };
        }

        /// <summary>
        /// Hierarchical view is allowed only when the target and all its ancestors pass
        /// NotHasSummary, none of them is a classification with a non-blank Summary, and the
        /// target's level is below StackFixLevel. For example, with StackFixLevel 3, a level-3
        /// title is refused.
        /// </summary>
        public static Boolean IsNavigatableToHierarchicalView(StackIdElement titleId)
        {
            var target = Construction.StackNodes.GetStack(titleId);
            if (!NotHasSummary(target))
            {
                return false;
            }

            if (target is ClassificationStackEntity classification
                && !String.IsNullOrWhiteSpace(classification.Summary.Value))
            {
                return false;
            }

            var ancestors = Construction.StackNodes.GetAncestors(target).ToArray();
            if (!ancestors.All(x => NotHasSummary(x)))
            {
                return false;
            }

            if (ancestors.OfType<ClassificationStackEntity>()
                .Any(x => !String.IsNullOrWhiteSpace(x.Summary.Value)))
            {
                return false;
            }

            if (StackManager.GetLevel(titleId) >= Construction.StackFixLevel.Value)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans ancestors in the order GetAncestorStackNodes returns them and uses the first
        /// match. A root price table with no detail, whose parent is not the Root, becomes the
        /// selection and its parent becomes the title. If nothing matches, the ids are returned
        /// unchanged.
        /// </summary>
        private static (StackIdElement currentTitleId, StackIdElement currentDetailId) GetValidIdsForClassificationType(StackIdElement currentTitleId, StackIdElement currentDetailId)
        {
            var ancestorStackNodes = CoreContext.Construction.StackNodes.GetAncestorStackNodes(currentTitleId);
            foreach (var item in ancestorStackNodes.ToArray())
            {
                if (item.Stack is PriceTableStackEntity priceTable)
                {
                    switch (priceTable.StackType.Value)
                    {
                        // Price tables of these original types never redirect the view.
                        case StackType.OriginalYardstick:
                        case StackType.OriginalMachineOperation:
                        case StackType.OriginalConstructionPackage:
                            continue;
                    }

                    if (priceTable.IsRootPriceTable.Value
                        && !StackManager.HasDetail(priceTable)
                        && Construction.StackNodes.GetStackNode(item.ParentStackId).Stack.StackType.Value != StackType.Root)
                    {
                        return (item.ParentStackId, priceTable.StackId);
                    }
                }
            }

            return (currentTitleId, currentDetailId);
        }

        /// <summary>
        /// Does nothing when no document tab exists.
        /// </summary>
        public static void UpdateDocumentTabTitle(String title)
        {
            var activeCtl = GetDocumentTabToolWindow();
            if (activeCtl != null)
            {
                activeCtl.Title = title;
            }
        }

        /// <summary>
        /// The activation is queued on the dispatcher at Render priority, so it runs after Navigate
        /// has returned, not during the navigation call.
        /// </summary>
        private static void ActivateDocument()
        {
            var document = MainWindow.CtlDockSite_MainViewFull.ToolWindows
                .FirstOrDefault(x => x.Name.StartsWith(DocumentTabNamePrefix));
            if (document != null)
            {
                _ = document.Dispatcher.InvokeAsync(() =>
                  {
                      document.Activate();
                      // If the document holds no ThemedDataGrid, only the window is activated.
                      var grid = UIHelpers.TryFindChild<ThemedDataGrid>(document);
                      if (grid != null)
                      {
                          _ = grid.Focus();
                          // カレントセル情報の再設定のため、一度セル情報を退避し、反映後にアクティブ化しなおす
                          var cellInfo = grid.SelectedCells.FirstOrDefault();
                          grid.CurrentCell = cellInfo;
                      }
                  }, DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Only the two stack views are touched; for any other current view this does nothing.
        /// </summary>
        public static void ResetIsHitTestVisibleRow()
        {
            var currentView = GetCurrentDocumentView();
            var currentClassification = currentView as ClassificationTypeView;
            if (currentClassification != null)
            {
                currentClassification.ViewModel.RpIsHitTestVisibleRow.Value = true;
                return;
            }

            var currentHierarchical = currentView as HierarchicalTypeView;
            if (currentHierarchical != null)
            {
                ((HierarchicalTypeViewModel)currentHierarchical.DataContext).RpIsModifyKeyPressing.Value = false;
            }
        }

        /// <summary>
        /// Before going home, moves the selection to the topmost construction-package ancestor of
        /// the selected row, then recalculates all expenses so the home view shows current totals.
        /// </summary>
        public static void NavigateToHome(NavigationParameters param = null)
        {
            var selected = Construction.RpSelectedStackId.Value;
            if (selected != null)
            {
                var parentStackType = Construction.StackNodes.GetParentStack(selected)?.StackType.Value;
                if (parentStackType != null)
                {
                    var selectedParentType = parentStackType.Value;
                    var parentStacks = new System.Collections.Generic.List<BaseStackEntity>() { Construction.StackNodes.GetParentStack(selected) };
                    // Collects parents upward until a Root-type parent is added or a parent is
                    // missing. For example, S under P1 under P0 under Root gives [P1, P0, Root],
                    // and LastOrDefault then picks P0.
                    for (var parentType = selectedParentType; parentType != StackType.Root;)
                    {
                        var parent = Construction.StackNodes.GetParentStack(parentStacks.Last().StackId);
                        if (parent is null)
                        {
                            break;
                        }
                        parentStacks.Add(parent);
                        parentType = parent.StackType.Value;
                    }
                    var focusTitle = parentStacks.LastOrDefault(x => x.StackType.Value == StackType.ConstructionPackage || x.StackType.Value == StackType.SpecialConstructionPackage || x.StackType.Value == StackType.OriginalConstructionPackage);
                    if (focusTitle != null)
                    {
                        Construction.RpSelectedStackId.Value = focusTitle.StackId;
                    }
                }
            }
            Construction.Expense.CalculateAll();

            Navigate(GetCurrentDocumentTabName(param), HomeView, param);
        }

        /// <summary>
        /// Does nothing when the expense view is already showing, so it is not navigated again.
        /// </summary>
        public static void NavigateToExpenseDetailFromOtherView(NavigationParameters param = null)
        {
            if (GetCurrentDocumentViewName() == ExpenseDetailsView)
            {
                return;
            }

            NavigateToExpenseDetail(param);
        }

        public static void NavigateToExpenseDetail(NavigationParameters param = null)
        {
            Navigate(GetCurrentDocumentTabName(param), ExpenseDetailsView, param);
        }

        public static void NavigateToStackViewFromOtherView(NavigationParameters param = null)
        {
            if (!IsCurrentDocumentViewValid())
            {
                // 現在のビューがドキュメント対象でないなら遷移しない
                return;
            }

            // Assumes a selection exists. The raw values before and after are compared below, not
            // the element instances.
            var preSelectedId = Construction.RpSelectedStackId.Value.Value;
            var focusRequestId = FocusRequestIdStore.Get();
            // A pending focus request replaces the title and selection with its upper-level ids.
            if (focusRequestId != FocusRequestIdStore.Empty)
            {
                var (currentTitleId, currentDetailId) = GetValidUpperLevelIds(focusRequestId);
                Construction.RpSelectedStackId.Value = currentDetailId;
                Construction.RpDisplayStackId.Value = currentTitleId;
            }
            var sucSelectedId = Construction.RpSelectedStackId.Value.Value;

            NavigateToStackView(param);
            // Assigning an equal value to a ReactiveProperty raises no change by default, hence
            // ForceNotify.
            if (preSelectedId == sucSelectedId)
            {
                // 選択行が同一の場合強制的に通知
                Construction.RpSelectedStackId.ForceNotify();
            }
        }

        public static void NavigateToStackView(NavigationParameters param = null)
        {
            // With no selection, the title row is used as the selected row.
            NavigateToStackView(Construction.RpDisplayStackId.Value, Construction.RpSelectedStackId.Value ?? Construction.RpDisplayStackId.Value, param);
        }

        /// <summary> 階層の状態からビューを判断して表示 </summary>
        public static void NavigateToStackView(StackIdElement titleStackId, StackIdElement selectedStackId, NavigationParameters param = null)
        {
            if (Construction.DocumentViewType.StackViewType.Value == StackViewType.HierarchicalType
                && IsNavigatableToHierarchicalView(titleStackId))
            {
                // The ids are written before Navigate, so they are already set when region
                // navigation runs. The same order is used for the classification path below.
                Construction.RpDisplayStackId.Value = titleStackId;
                Construction.RpSelectedStackId.Value = selectedStackId;
                Navigate(GetCurrentDocumentTabName(param), HierarchicalView, param);
                return;
            }
            (titleStackId, selectedStackId) = GetValidIdsForClassificationType(titleStackId, selectedStackId);

            // A title that is a construction package uses the dedicated package view; every other
            // title uses the classification view.
            var viewName = Construction.StackNodes.GetStack(titleStackId) is IConstructionPackageStackCore ? ConstructionPackageView : ClassificationView;

            Construction.RpDisplayStackId.Value = titleStackId;
            Construction.RpSelectedStackId.Value = selectedStackId;
            Navigate(GetCurrentDocumentTabName(param), viewName, param);
        }

        /// <summary>単階層の状態からビューを判断して表示。内部で明細ブランチが選択されれば表示							</summary>
        public static void NavigateToStackView(StackIdElement titleStackId, NavigationParameters param = null)
        {
            var item = CoreContext.Construction.StackNodes.GetStack(titleStackId);
            // For a construction-package detail, its first child is used; First throws if that
            // detail has no children.
            var stack = item is IConstructionPackageDetailStack constructionPackageDetail
                ? CoreContext.Construction.StackNodes.GetChildStacks(constructionPackageDetail.StackId).First()
                : item;

            // Only branch stacks are navigated to, as both title and selection. Any other stack is
            // ignored.
            if (!(stack is BranchStackEntity))
            {
                return;
            }

            NavigateToStackView(stack.StackId, stack.StackId, param);
        }

        public static void NavigateToClassification(NavigationParameters param = null)
        {
            Construction.DocumentViewType.StackViewType.Value = StackViewType.ClassificationType;
            NavigateToStackView(param);
        }

        public static void NavigateToHierarchicalType(NavigationParameters param = null)
        {
            // Falls back to the classification type when the current title does not allow
            // hierarchical view. NavigateToStackView also checks this.
            if (IsNavigatableToHierarchicalView(Construction.RpDisplayStackId.Value))
            {
                Construction.DocumentViewType.StackViewType.Value = StackViewType.HierarchicalType;
            }
            else
            {
                Construction.DocumentViewType.StackViewType.Value = StackViewType.ClassificationType;
            }
            NavigateToStackView(param);
        }

        /// <summary> ドキュメントのビュー種別から遷移先のビューを選択 </summary>
        public static void NavigateToNextDocument(NavigationParameters param)
        {
            // Navigates again to whichever document kind Navigate last recorded. Any unknown value
            // goes home.
            switch (Construction.DocumentViewType.DocumentViewType.Value)
            {
                case DocumentViewType.Home:
                    NavigateToHome(param);
                    break;

                case DocumentViewType.Stack:
                    NavigateToStackView(param);
                    break;

                case DocumentViewType.Expense:
                    NavigateToExpenseDetail(param);
                    break;

                default:
                    NavigateToHome(param);
                    break;
            }
        }

        /// <summary>
        /// The cast selects the one-argument overload; a bare null would be ambiguous with the
        /// StackIdElement overload.
        /// </summary>
        private static void NavigateToStackViewByRefreshing()
            => NavigateToStackView((NavigationParameters)null);

        private static void Navigate(String viewName, NavigationParameters param)
        {
            Navigate(GetCurrentDocumentTabName(param), viewName, param);
        }

        /// <summary>
        /// Order matters: the document kind is recorded first, the previous view name is read
        /// before RequestNavigate so the before-hook sees the outgoing view, and focus is restored
        /// last.
        /// </summary>
        private static void Navigate(string tabName, String viewName, NavigationParameters param)
        {
            // Only the five document views are accepted; any other name throws
            // NotSupportedException before any state changes.
            var newDocumentType = viewName switch
            {
                HomeView => DocumentViewType.Home,
                ClassificationView or ConstructionPackageView or HierarchicalView => DocumentViewType.Stack,
                ExpenseDetailsView => DocumentViewType.Expense,
                _ => throw new NotSupportedException("ドキュメントとして想定されていないView:" + viewName),
            };
            Construction.DocumentViewType.DocumentViewType.Value = newDocumentType;

            var prevViewName = GetCurrentDocumentViewName();

            OnBeforeNavigate(prevViewName, viewName);

            // Null parameters become an empty NavigationParameters.
            PrivizoRegionManager.RequestNavigate(tabName, viewName, param ?? new NavigationParameters());

            OnAfterNavigate(prevViewName, viewName);

            ActivateDocument();
        }

        private static void OnBeforeNavigate(String previous, String next)
        {
            // Leaving a classification or package view drops its cut, copy, paste, select-all and
            // remove handlers.
            var resetHandler = previous == ClassificationView || previous == ConstructionPackageView;
            if (resetHandler)
            {
                App.RpConstructionManager.Value.CopyManager.CutAction = null;
                App.RpConstructionManager.Value.CopyManager.CopyAction = null;
                App.RpConstructionManager.Value.CopyManager.PasteAction = null;
                App.RpConstructionManager.Value.CopyManager.SelectAllAction = null;
                App.RpConstructionManager.Value.StackManager.RemoveAction = null;
            }
        }

        private static void OnAfterNavigate(String previous, String next)
        {
            // The context menus are prepared again after every navigation, whatever the target
            // view.
            ContextMenuBehavior.PrepareContextMenu();
        }

        public static void CloseAllPopups()
        {
            // Does nothing if no popup holder has been created since the last reset.
            PopupInstance?.CloseAll();
        }

        private static PopupInstanceHolder GetPopupInstance()
        {
            if (PopupInstance is null)
            {
                PopupInstance = new PopupInstanceHolder();
            }

            return PopupInstance;
        }

        /// <summary>
        /// Drops the holder without closing its popups; the next popup access creates a new one.
        /// </summary>
        public static void ClearPopupInstance()
        {
            if (PopupInstance != null)
            {
                PopupInstance = null;
            }
        }

        /// <summary>
        /// A stack view counts as valid when it is hierarchical, or is a classification or package
        /// view whose RowHolder has a display stack. All other views, and the case of no view,
        /// return false.
        /// </summary>
        internal static Boolean IsCurrentDocumentViewValid()
        {
            return GetCurrentDocumentViewName() switch
            {
                ClassificationView => LocalRowHolder?.RpDisplayStack.Value is not null,
                ConstructionPackageView => LocalRowHolder?.RpDisplayStack.Value is not null,
                HierarchicalView => true,
                _ => false,
            };
        }
    }
}
