/*
 * Opens a single docked report tab, registers it as a Prism region, and routes all navigation
 * inside it between four views. AddReportTab builds the report copy of the estimate and the row
 * holder before it creates the tool window. ClearReportTab tears these down again. Each navigation
 * entry point picks a title stack and a selected stack from the stack tree and writes them into
 * the report construction's reactive properties. It then calls ReportDocumentNavigate, which
 * records the document type, requests the view and reactivates the tab. All state lives in static
 * properties and App singletons, so AddReportTab must have run before any navigation or ID helper
 * that reads ReportConstruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Elements;
using Privizo.Pages.ReportStack.Common;
using Privizo.Types;
using Privizo.View;

namespace Privizo.Common
{
	/// <summary>
	/// 帳票(工事)についてのView管理処理
	/// </summary>
	public static class ReportDocumentManager
	{
		/// <summary>
		/// Serves as the tool window name, the region name and the value AddReportTab returns.
		/// Every lookup here matches windows and regions by StartsWith on this prefix.
		/// </summary>
		public const string ReportTabNamePrefix = "CtlReportTab";

		public const string ReportTabName = "帳票データ（工事）";

		/// <summary>
		/// Set true when the tab is added and false when it is cleared. Between those,
		/// ReportTab_IsVisibleChanged keeps it in step with the tab's visibility.
		/// </summary>
		public static ReactivePropertySlim<bool> RpIsReportTabVisible { get; private set; } = new ReactivePropertySlim<bool>(false);

		private static string BeforeViewName { get; set; } = string.Empty;

		private static MainWindow MainWindow => App.PrivizoMainWindow;

		private static ReportRowHolder? LocalReportRowHolder { get; set; }

		/// <summary>
		/// Throws until AddReportTab has created a holder.
		/// </summary>
		public static ReportRowHolder ReportRowHolder => LocalReportRowHolder ?? throw new Exception("行ViewModel保持クラスが未初期化");

		private static IRegionManager PrivizoRegionManager => App.PrivizoRegionManager;

		/// <summary>
		/// Both accessors dereference the manager's value with the null-forgiving operator. After
		/// ClearReportTab sets it to null, any use throws a NullReferenceException until
		/// InitReportConstruction runs again.
		/// </summary>
		private static ConstructionEntity ReportConstruction => App.RpReportConstructionManager.Value!.Construction;

		private static StackManager ReportStackManager => App.RpReportConstructionManager.Value!.StackManager;

		// ReportStackClassificationTypeView
		private const string ReportClassificationTypeView = "ReportStackClassificationTypeView";

		// Hierarchical
		private const string ReportHierarchicalTypeView = "ReportStackHierarchicalTypeView";

		// ExpenseDetail
		private const string ReportExpenseDetailsView = "ReportExpenseDetailsView";

		// ReportTemplate
		private const string ReportTemplateView = "ReportTemplateView";

		/// <summary>
		/// 帳票Documentを追加
		/// </summary>
		/// <returns></returns>
		public static string AddReportTab()
		{
			// Only the first call builds the tab. When a report region already exists,
			// DocumentCopy asks the user whether to rebuild it.
			if (! ExistsAnyReportTab())
			{
				// 帳票処理のためのインスタンスを生成
				App.InitReportConstruction();

				// Any earlier holder is disposed before it is replaced. The new holder receives a
				// callback that re-navigates to the stack view when it asks for a refresh.
				LocalReportRowHolder?.Dispose();
				LocalReportRowHolder = new ReportRowHolder(NavigateToReportStackViewByRefreshing);

				// The window can be closed, dragged and turned into a document, but it cannot be
				// docked or auto-hidden.
				var container = new ToolWindow(MainWindow.CtlDockSite_MainViewFull)
				{
					Name = ReportTabNamePrefix,
					Title = ReportTabName,
					CanAttach = true,
					CanAutoHide = false,
					CanBecomeDocument = true,
					CanClose = true,
					CanDock = false,
					CanDragTab = true,
					HasOptionsButton = false,
					HasTitleBar = true,
					HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				};

				// The tab can only be hosted when the MDI host's child is a TabbedMdiContainer;
				// any other child throws.
				var tabContainer = (MainWindow.CtlTbdMdiHost.Child as TabbedMdiContainer);
				if (tabContainer == null)
				{
					throw new Exception();
				}

				if (tabContainer.Windows.Any())
				{
					// Documentの親がないと追加時に落ちると推測したので、分岐した
					tabContainer.Windows.Add(container);
				}
				else
				{
					// When the container holds no windows yet, docking to its top side gives the
					// new window a parent.
					container.Dock(tabContainer, Side.Top);
				}

				container.Activate();

				// This handler is detached again in ClearReportTab before the window is removed.
				container.IsVisibleChanged += ReportTab_IsVisibleChanged;
				RpIsReportTabVisible.Value = true;

				// The region takes the same prefix name that ExistsAnyReportTab and
				// GetCurrentReportTabDocumentRegion search for. Without UpdateRegions the region
				// would not be registered yet, so the navigation below would find no region and
				// call AddReportTab again.
				RegionManager.SetRegionName(container, ReportTabNamePrefix);
				RegionManager.SetRegionManager(container, PrivizoRegionManager);

				RegionManager.UpdateRegions();

				// ExpenseDetailsView は通常フェーズでは編集対象が選択されていないのでデフォルトにしない。
				NavigateToReportStackView(null);
			}
			else
			{
				DocumentCopy();
			}

			// Returns the same name from both branches, so callers can use it as the navigation
			// region name.
			return ReportTabNamePrefix;
		}

		/// <summary>
		/// 帳票Documentを全破棄する
		/// </summary>
		public static void ClearReportTab()
		{
			// The holder is disposed before the windows and views that use it are removed.
			LocalReportRowHolder?.Dispose();

			// Tabを削除
			foreach (var tabToolWindow in MainWindow.CtlDockSite_MainViewFull.ToolWindows.Where(x => x.Name.StartsWith(ReportTabNamePrefix)).ToArray()) // Collectionのサイズ変更中にエラーになるので、ToArrayで配列化する
			{
				tabToolWindow.IsVisibleChanged -= ReportTab_IsVisibleChanged;
				MainWindow.CtlDockSite_MainViewFull.ToolWindows.Remove(tabToolWindow);
				tabToolWindow.Close();
				tabToolWindow.Destroy();
			}

			RpIsReportTabVisible.Value = false;

			// Disposes the views registered under the tab's region name.
			ReportDocumentManagerUtility.ViewDispose(ReportTabNamePrefix);

			// Clearing the construction manager makes ReportConstruction and ReportStackManager
			// unusable until AddReportTab calls InitReportConstruction again.
			App.ReportManager.ReportDataManager?.Dispose();

			// 帳票処理のためのインスタンスを破棄
			App.RpReportConstructionManager.Value = null;
		}

		/// <summary>
		/// Recomputes visibility from the first report window in the tabbed container and ignores
		/// sender. The result is false when there is no tabbed container or the report window is
		/// not among its windows.
		/// </summary>
		private static void ReportTab_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			if (MainWindow.CtlTbdMdiHost.Child is TabbedMdiContainer tabbedContainer)
			{
				// A null Windows collection is treated as empty.
				var tabWindow = (tabbedContainer.Windows?.ToArray() ?? Array.Empty<DockingWindow>()).FirstOrDefault(x => x.Name.StartsWith(ReportTabNamePrefix));

				RpIsReportTabVisible.Value = tabWindow?.IsVisible ?? false;
			}
			else
			{
				RpIsReportTabVisible.Value = false;
			}
		}

		/// <summary>
		/// 帳票Documentを持っているか
		/// </summary>
		/// <returns></returns>
		public static bool ExistsAnyReportTab()
		{
			// Existence is judged by region registration, not by looking for a tool window.
			return PrivizoRegionManager.Regions.Any(x => x.Name.StartsWith(ReportTabNamePrefix));
		}

		/// <summary>
		/// 帳票Documentタブの現在表示しているDocument Viewの、名前部分（Namespaceを消した部分）を取得する。
		/// テストプロジェクトから呼ぶ可能性があるので、public化
		/// </summary>
		/// <returns></returns>
		public static string GetCurrentReportDocumentViewName()
		{
			var reportTabDocument = GetCurrentReportTabDocumentRegion();

			// Returns the class name of the first active view, or an empty string when there is no
			// tab or no active view. Callers compare this against the view-name constants, so view
			// class names must match those constants.
			return reportTabDocument?.ActiveViews.FirstOrDefault()?.GetType().Name ?? string.Empty;
		}

		/// <summary>
		/// 帳票Documentタブの名前を取得する。
		/// </summary>
		/// <param name="param">Documentがない時に新たな作成を試みるのでその引数を渡す前提に</param>
		/// <returns></returns>
		private static string GetCurrentReportTabDocumentName(NavigationParameters? param = null)
		{
			var reportTabRegion = GetCurrentReportTabDocumentRegion();

			// Has a side effect: when no report region exists, this creates the tab and returns
			// its name.
			return reportTabRegion != null ? reportTabRegion.Name : AddReportTab();
		}

		/// <summary>
		/// 帳票Documentタブのリージョンを取得する
		/// </summary>
		/// <returns></returns>
		private static IRegion? GetCurrentReportTabDocumentRegion()
		{
			var reportTabs = PrivizoRegionManager.Regions.Where(x => x.Name.StartsWith(ReportTabNamePrefix)).ToArray();

			// More than one region with the prefix is treated as an error, so all callers may
			// assume there is a single tab.
			if (reportTabs.Count() > 1)
			{
				throw new Exception("Documentタブが複数存在することが想定されていません。");
			}

			return reportTabs.FirstOrDefault();
		}

		/// <summary>
		/// 親（RootやClassificationを優先して）のスタックIdを取得する
		/// </summary>
		/// <param name="currentTitleId"></param>
		/// <returns></returns>
		public static (StackIdElement newTitleId, StackIdElement newDetailId) GetValidUpperLevelIds(StackIdElement currentTitleId)
		{
			var currentTitleEntity = ReportConstruction.StackNodes.GetStackNode(currentTitleId);

			var parentEntity = currentTitleEntity.Stack is RootStackEntity ? null : ReportConstruction.StackNodes.GetStackNode(currentTitleEntity.ParentStackId);

			var grandFatherEntity = parentEntity == null || parentEntity.Stack is RootStackEntity ? null : ReportConstruction.StackNodes.GetStackNode(parentEntity.ParentStackId);

			// A root title pairs with itself. Otherwise the parent becomes the title and the
			// current stack becomes the detail; for example, title T under parent P returns (P,
			// T).
			if (currentTitleEntity.Stack is RootStackEntity)
			{
				return (currentTitleEntity.Stack.StackId, currentTitleEntity.Stack.StackId);
			}

			return (parentEntity!.Stack.StackId, currentTitleEntity.Stack.StackId);
		}

		/// <summary>
		/// IDの整合性が取れているか確認して、Detailの適切なIDに更新する処理
		/// </summary>
		/// <returns></returns>
		public static StackIdElement GetValidNewDetailId(StackIdElement newTitleId, StackIdElement currentTitleId)
		{
			// A title with no children is returned as its own detail. Otherwise the detail is the
			// child that is currentTitleId or one of its ancestors, falling back to newTitleId
			// when none matches.
			var childStackEntities = ReportConstruction.StackNodes.GetChildStacks(newTitleId);
			if (! childStackEntities.Any())
			{
				// 帳票ルートの下位にければ、何もしない
				return newTitleId;
			}

			return GetValidConstructionPackageId(childStackEntities, currentTitleId) ?? newTitleId;
		}

		/// <summary>
		/// 行を控えるデータがない時、ReportBudgetViewRowModel.ReportStackRowの値が null になって黄色画面になるので、
		/// それを確認する処理。ReportStackRow 、ReportStackRow.Construction、ReportStackRow.ConstructionStackNodes などの
		/// データが対象。行表示対象となるスタックが null になったら再帰からも抜けるようにする。
		/// </summary>
		/// <param name="children"></param>
		/// <param name="sourceId"></param>
		/// <returns></returns>
		internal static StackIdElement? GetValidConstructionPackageId(IEnumerable<BaseStackEntity> children, StackIdElement sourceId)
		{
			// Climbs from sourceId through its parents until one of them is among the children,
			// then returns it. For example, with children {A, B} and sourceId C whose parent is B,
			// the first pass misses, the recursion tries B, and B is returned.
			var stackOrigin = children.FirstOrDefault(x => x.StackId.Value == sourceId.Value);

			if (stackOrigin != null)
			{
				return stackOrigin.StackId;
			}

			var currentStackEntity = ReportConstruction.StackNodes.GetStackNode(sourceId);
			if (!(currentStackEntity.Stack is RootStackEntity))
			{
				return GetValidConstructionPackageId(children, currentStackEntity.ParentStackId);
			}

			// Reached only when the climb hits the root without any match.
			return null; // 非該当なし
		}

		/// <summary>
		/// Hierarchical区分として扱えるスタックか判定する
		/// </summary>
		/// <param name="stack"></param>
		/// <returns></returns>
		internal static bool IsHierarchicalType(IBaseStack stack)
		{
			// Root stacks always qualify. Classification stacks qualify only when they are not
			// lower classifications, and every other stack type does not qualify.
			switch (stack)
			{
				case RootStackEntity _:
					return true;
				case ClassificationStackEntity _:
					return !((IClassificationStack)stack).IsLowerClassification.Value;
				default:
					return false;
			}
		}

		/// <summary>
		/// 親をさかのぼって、工事記事の親と工事記事のIdを取得する
		/// </summary>
		/// <param name="stackId"></param>
		/// <returns></returns>
		internal static (StackIdElement displayStackId, StackIdElement selectedStackId) GetOuterRefPackageParentIds(StackIdElement stackId)
		{
			// Only ancestors are tested, never stackId itself. The first ancestor of a package
			// type becomes the selected stack, and its parent becomes the displayed stack.
			var parentStack = ReportConstruction.StackNodes.GetParentStack(stackId);

			if (parentStack.StackType.Value == StackType.ConstructionPackage ||
				parentStack.StackType.Value == StackType.OriginalConstructionPackage ||
				parentStack.StackType.Value == StackType.SpecialConstructionPackageDetails)
			{
				return (ReportConstruction.StackNodes.GetParentStackId(parentStack.StackId), parentStack.StackId);
			}

			return GetOuterRefPackageParentIds(parentStack.StackId);
		}

		/// <summary>
		/// 帳票Hierarchical区分として表示開始可能か判定する
		/// </summary>
		/// <param name="titleId"></param>
		/// <returns></returns>
		public static bool IsNavigatableToReportHierarchicalType(StackIdElement titleId)
		{
			// Each check below returns false on its first failure, which makes
			// NavigateToReportStackView fall back to the classification view.
			var stack = ReportConstruction.StackNodes.GetStack(titleId);

			// 帳票ルートの下位にければ、帳票Classification区分を表示する
			if (!IsHierarchicalType(stack))
			{
				return false;
			}

			// 数量記事があれば、帳票Classification区分を表示する
			if (stack is ClassificationStackEntity classificationStack &&
				!string.IsNullOrWhiteSpace(classificationStack.Summary.Value))
			{
				return false;
			}

			// 親スタック取得してビジネスルールつきで列挙
			var ancestors = ReportConstruction.StackNodes.GetAncestors(stack).ToArray();

			// 親スタックがいずれもHierarchical区分として扱えなければ、Classification区分を表示する。
			if (!ancestors.All(x => IsHierarchicalType(x)))
			{
				return false;
			}

			// 親スタックに数量記事があれば、Classification区分を表示する
			if (ancestors.OfType<ClassificationStackEntity>().Any(x => !string.IsNullOrWhiteSpace(x.Summary.Value)))
			{
				return false;
			}

			// 最大レベル以下であれば、帳票Hierarchical区分を表示する
			if (ReportStackManager.GetLevel(titleId) >= ReportConstruction.StackFixLevel.Value)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 帳票Classification区分として適切なIdを返却する
		/// </summary>
		/// <param name="currentTitleId"></param>
		/// <param name="currentDetailId"></param>
		/// <returns></returns>
		private static (StackIdElement titleId, StackIdElement detailId) GetValidIdsForReportClassificationType(StackIdElement currentTitleId, StackIdElement currentDetailId)
		{
			// 親スタックで最初に見つけた要素の親
			foreach (var stackNode in ReportConstruction.StackNodes.GetAncestorStackNodes(currentTitleId).ToArray())
			{
				// Walks the title's ancestors in the order GetAncestorStackNodes yields them and
				// looks only at price-table stacks.
				if (!(stackNode.Stack is PriceTableStackEntity priceTableStack))
				{
					continue;
				}

				switch (priceTableStack.StackType.Value)
				{
					case StackType.OriginalYardstick:
					case StackType.OriginalMachineOperation:
					case StackType.OriginalConstructionPackage:
						continue;
				}

				// A price table is skipped when it is not a root price table, when it has details,
				// or when its parent is the root stack.
				if (!priceTableStack.IsRootPriceTable.Value ||
				    ReportStackManager.HasDetail(priceTableStack) ||
				    ReportConstruction.StackNodes.GetStackNode(stackNode.ParentStackId).Stack.StackType.Value == StackType.Root)
				{
					continue;
				}

				// The first price table that passes becomes the selected stack, and its parent
				// becomes the title.
				return (stackNode.ParentStackId, priceTableStack.StackId);
			}

			// When no ancestor qualifies, the ids are returned unchanged.
			return (currentTitleId, currentDetailId);
		}

		/// <summary>
		/// 帳票documentタブのアクティブ状態に戻す
		/// </summary>
		private static void ActivateReportTab()
		{
			var container = MainWindow.CtlDockSite_MainViewFull.ToolWindows.FirstOrDefault(x => x.Name.StartsWith(ReportTabNamePrefix));

			if (container != null)
			{
				// BeginInvoke defers Activate until the dispatcher has finished its current work,
				// so the tab is activated after the navigation request.
				container!.Dispatcher.BeginInvoke(new Action(container.Activate));
			}
		}

		public static void NavigateToReportExpenseDetailFromOtherView(NavigationParameters? param = null)
		{
			// Does nothing when the expense view is already showing, which avoids navigating to it
			// again.
			if (GetCurrentReportDocumentViewName() == ReportExpenseDetailsView)
			{
				return;
			}

			NavigateToReportExpenseDetail(param);
		}

		/// <summary>
		/// 帳票データ出力画面を帳票Documentタブの下に表示する
		/// </summary>
		public static void NavigateToReportExpenseDetail(NavigationParameters? param = null)
		{
			// The name lookup runs first and may create the tab.
			ReportDocumentNavigate(GetCurrentReportTabDocumentName(param), ReportExpenseDetailsView, param);
		}

		/// <summary>
		/// 帳票スタックメイン画面をアクティブにする
		/// </summary>
		public static void NavigateToReportStackView(NavigationParameters? param = null)
		{
			// The selected stack falls back to the displayed stack when none is selected.
			NavigateToReportStackView(ReportConstruction.RpDisplayStackId.Value, ReportConstruction.RpSelectedStackId.Value ?? ReportConstruction.RpDisplayStackId.Value, param);
		}

		/// <summary>
		/// 指定したタイトルと選択スタックで帳票スタック画面を表示する
		/// </summary>
		/// <param name="titleStackId"></param>
		/// <param name="selectedStackId"></param>
		/// <param name="param"></param>
		public static void NavigateToReportStackView(StackIdElement titleStackId, StackIdElement selectedStackId, NavigationParameters? param = null)
		{
			// Hierarchical mode alone is not enough; the title must also pass
			// IsNavigatableToReportHierarchicalType. On failure the classification view is shown,
			// but StackViewType is left unchanged.
			if (ReportConstruction.DocumentViewType.StackViewType.Value == StackViewType.HierarchicalType && IsNavigatableToReportHierarchicalType(titleStackId))
			{
				ReportConstruction.RpDisplayStackId.Value = titleStackId;

				ReportConstruction.RpSelectedStackId.Value = selectedStackId;

				ReportDocumentNavigate(GetCurrentReportTabDocumentName(param), ReportHierarchicalTypeView, param);

				return;
			}

			var viewName = ReportClassificationTypeView;

			// 現在のレベルが工事記事や内訳書の時のタイトルと明細の選択関係対応
			(titleStackId, selectedStackId) = GetValidIdsForReportClassificationType(titleStackId, selectedStackId);

			var stackToReport = ReportConstruction.StackNodes.GetStack(titleStackId);

			// A package-type title is shown through its parent with the package selected. A title
			// nested under package details uses the nearest enclosing package found by
			// GetOuterRefPackageParentIds. Any other title is used as given.
			if (stackToReport.StackType.Value == StackType.ConstructionPackage ||
				stackToReport.StackType.Value == StackType.OriginalConstructionPackage ||
				stackToReport.StackType.Value == StackType.SpecialConstructionPackageDetails)
			{
				ReportConstruction.RpDisplayStackId.Value = ReportConstruction.StackNodes.GetParentStackId(titleStackId);

				ReportConstruction.RpSelectedStackId.Value = titleStackId;
			}
			else if (ReportConstruction.StackNodes.GetAncestors(stackToReport).ToArray().Any(x => x.StackType.Value == StackType.ConstructionPackageDetails))
			{
				(ReportConstruction.RpDisplayStackId.Value, ReportConstruction.RpSelectedStackId.Value) = GetOuterRefPackageParentIds(titleStackId);
			}
			else
			{
				ReportConstruction.RpDisplayStackId.Value = titleStackId;

				ReportConstruction.RpSelectedStackId.Value = selectedStackId;
			}

			ReportDocumentNavigate(GetCurrentReportTabDocumentName(param), viewName, param);
		}

		/// <summary>
		/// 工事記事と見積内訳書のみで使われる。
		/// </summary>
		/// <param name="titleStackId"></param>
		/// <param name="param"></param>
		public static void NavigateToReportStackView(StackIdElement titleStackId, NavigationParameters? param = null)
		{
			// Stacks that are not BranchStackEntity are ignored. A branch stack is used as both
			// the title and the selected stack.
			var entity = ReportConstruction.StackNodes.GetStack(titleStackId);
			if (!(entity is BranchStackEntity))
			{
				return;
			}
			NavigateToReportStackView(entity.StackId, entity.StackId, param);
		}

		/// <summary>
		/// 帳票データ出力画面→区分画面
		/// </summary>
		/// <param name="param"></param>
		public static void NavigateToReportClassificationType(NavigationParameters? param = null)
		{
			// The mode must be set before the call, because NavigateToReportStackView reads it to
			// choose the view.
			ReportConstruction.DocumentViewType.StackViewType.Value = StackViewType.ClassificationType;

			NavigateToReportStackView(param);
		}

		/// <summary>
		/// 帳票データ出力画面→ヒエラルキー画面
		/// </summary>
		/// <param name="param"></param>
		public static void NavigateToReportHierarchicalType(NavigationParameters? param = null)
		{
			// Falls back to classification mode when the current display stack cannot be shown
			// hierarchically.
			if (IsNavigatableToReportHierarchicalType(ReportConstruction.RpDisplayStackId.Value))
			{
				ReportConstruction.DocumentViewType.StackViewType.Value = StackViewType.HierarchicalType;
			}
			else
			{
				ReportConstruction.DocumentViewType.StackViewType.Value = StackViewType.ClassificationType;
			}

			NavigateToReportStackView(param);
		}

		/// <summary>
		/// Report帳票出力画面をアクティブにする
		/// </summary>
		public static void NavigateToReportTemplate(NavigationParameters? param = null)
		{
			// Expenses are recalculated before the template view opens.
			ReportConstruction.Expense.CalculateAll();

			ReportDocumentNavigate(ReportTemplateView, param);
		}

		/// <summary>
		/// 区分画面→ドキュメント画面
		/// </summary>
		/// <param name="viewName"></param>
		public static void NavigateToNextReportDocument(string viewName)
		{
			(viewName switch
			{
				ReportClassificationTypeView => (Action<NavigationParameters>)NavigateToReportStackView,
				ReportHierarchicalTypeView => NavigateToReportStackView,
				ReportExpenseDetailsView => NavigateToReportExpenseDetailFromOtherView,
				_ => NavigateToReportStackView,
			})(new NavigationParameters());
		}

		/// <summary>
		/// 区分画面、ヒエラルキー画面→ドキュメント画面
		/// </summary>
		/// <param name="param"></param>
		public static void NavigateToReportNextDocument(NavigationParameters param)
		{
			(ReportConstruction.DocumentViewType.DocumentViewType.Value switch
			{
				DocumentViewType.Stack => NavigateToReportStackView,
				DocumentViewType.Expense => (Action<NavigationParameters>)NavigateToReportExpenseDetailFromOtherView,
				_ => NavigateToReportStackView,
			})(param);
		}

		/// <summary>
		/// Passed to ReportRowHolder as its refresh callback, so a refresh re-shows the stack view
		/// for the current ids.
		/// </summary>
		private static void NavigateToReportStackViewByRefreshing()
		{
			NavigateToReportStackView(null);
		}

		private static void ReportDocumentNavigate(string viewName, NavigationParameters? param)
		{
			ReportDocumentNavigate(GetCurrentReportTabDocumentName(param), viewName, param);
		}

		private static void ReportDocumentNavigate(string tabName, string viewName, NavigationParameters? param)
		{
			// Maps each view name to its document type. An unknown name throws before any state or
			// navigation changes.
			var type = viewName switch
			{
				ReportClassificationTypeView => ReportDocumentViewType.Stack,
				ReportHierarchicalTypeView => ReportDocumentViewType.Stack,
				ReportExpenseDetailsView => ReportDocumentViewType.Expense,
				ReportTemplateView => ReportDocumentViewType.ReportTemplate,
				_ => throw new NotSupportedException("ドキュメントとして想定されていないView:" + viewName),
			};

			ReportConstruction.ReportDocumentViewType.DocumentViewType.Value = type;

			// Captured before navigation, so both hooks receive the view that was showing
			// previously.
			var beforeViewName = GetCurrentReportDocumentViewName();

			OnBeforeReportViewNavigate(beforeViewName, viewName);
			// A null parameter is replaced with an empty NavigationParameters.
			PrivizoRegionManager.RequestNavigate(tabName, viewName, param ?? new NavigationParameters());
			OnAfterReportViewNavigate(beforeViewName, viewName);

			if (beforeViewName != viewName)
			{
				BeforeViewName = beforeViewName;
			}

			ActivateReportTab();
		}

		public static void BackBeforeReportView(NavigationParameters? param = null)
		{
			// When no previous view name is set, returns to the hierarchical view.
			ReportDocumentNavigate(string.IsNullOrEmpty(BeforeViewName) ? ReportHierarchicalTypeView : BeforeViewName, param);
		}

		// 遷移前後に行う処理について
		private static void OnBeforeReportViewNavigate(string previous, string next)
		{
		}

		private static void OnAfterReportViewNavigate(string previous, string next)
		{
		}

		/// <summary>
		/// NOTE: ドキュメントのリフレッシュ時に、初期化を呼んでいないので注意すること。
		/// ReportRowHolderの識別タイプの初期化も後で行われることに注意する
		/// </summary>
		public static void DocumentCopy()
		{
			// Yes clears the tab and builds it again from the current estimate, while No leaves
			// the existing tab untouched.
			if (System.Windows.MessageBox.Show(App.PrivizoMainWindow, "現在の帳票データを破棄して、ドキュメントを取り込みなおしますか？", "確認", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
			{
				ClearReportTab();

				AddReportTab();
			}
		}
	}
}
