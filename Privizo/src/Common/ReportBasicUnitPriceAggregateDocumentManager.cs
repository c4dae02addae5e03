/*
 * Opens, replaces or removes the docked report tab for aggregated basic unit prices, and shows its
 * view through Prism region navigation. Adding a tab builds a new tool window, registers it as a
 * region and navigates to the view; if a tab already exists, the user is asked whether to rebuild
 * it instead. Clearing removes every matching tool window, lowers the visibility flag and disposes
 * views and data. The static properties hold the items, selected range tab and filters that these
 * calls share.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Pages.ReportBasicUnitPriceAggregate.View;
using Privizo.Core.Entities;
using Privizo.Panels.BasicUnitPriceAggregatePanel.View;
using Privizo.Panels.BasicUnitPriceAggregatePanel.ViewModel;
using Privizo.View;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Privizo.Core.Entities.Report;

namespace Privizo.Common {
  public static class ReportBasicUnitPriceAggregateDocumentManager {
    public const string ReportBasicUnitPriceAggregateTabNamePrefix = "CtlReportBasicUnitPriceAggregateTab";
    public const string ReportBasicUnitPriceAggregateTabName = "帳票データ（基礎単価集計）";
    private const string ReportBasicUnitPriceAggregateViewName = nameof(ReportBasicUnitPriceAggregateView);
    static IRegionManager PrivizoRegionManager => App.PrivizoRegionManager;
    static MainWindow MainWindow => App.PrivizoMainWindow;

    public static IEnumerable<ReportBasicUnitPriceAggregateItemEntity> ReportBasicUnitPriceAggregateItems { get; set; }
    public static AggregateRangeTabType SelectedTab { get; set; }
    public static IList<FilterItemViewModel> FilterItems { get; set; }

    public static void NavigateToReportBasicUnitPriceAggregateView() {
      ReportDocumentNavigate(GetCurrentReportTabDocumentName(), ReportBasicUnitPriceAggregateViewName);
    }

    private static void ReportDocumentNavigate(string tabName, string viewName, NavigationParameters param = null) {
      // A null parameter set is replaced by an empty one, so callers may leave it out.
      PrivizoRegionManager.RequestNavigate(tabName, viewName, param ?? new NavigationParameters());
    }

    private static string GetCurrentReportTabDocumentName() {
      var region = GetCurrentReportTabDocumentRegion();
      // An existing tab region is reused; otherwise a tab is created, and the name returned for it
      // is the prefix.
      if (region != null) return region.Name;

      return AddReportBasicUnitPriceAggregateTab();
    }

    private static IRegion GetCurrentReportTabDocumentRegion() {
      return ReportDocumentManagerUtility.GetCurrentReportTabDocumentRegion(ReportBasicUnitPriceAggregateTabNamePrefix);
    }

    public static string AddReportBasicUnitPriceAggregateTab() {
      if (! ReportDocumentManagerUtility.ExistsAnyReportTab(ReportBasicUnitPriceAggregateTabNamePrefix)) {
        var view = ReportDocumentManagerUtility.WindowActivate(ReportBasicUnitPriceAggregateTabNamePrefix, ReportBasicUnitPriceAggregateTabName);
        RpIsReportBasicUnitPriceAggregateTabVisible.Value = true;
        // The region name and manager must be set before UpdateRegions, so the region is
        // registered when the navigation below looks it up.
        RegionManager.SetRegionName(view, ReportBasicUnitPriceAggregateTabNamePrefix);
        RegionManager.SetRegionManager(view, PrivizoRegionManager);
        RegionManager.UpdateRegions();
        NavigateToReportBasicUnitPriceAggregateView();
      }
      else {
        // When a tab is already open, the replace prompt runs instead; either way the prefix is
        // returned.
        DocumentCopy();
      }

      return ReportBasicUnitPriceAggregateTabNamePrefix;
    }

    public static void DocumentCopy() {
      if (ReportDocumentManagerUtility.ConfirmationMessageBox(ReportBasicUnitPriceAggregateTabName) == MessageBoxResult.Yes) {
        // On Yes, the old tabs are removed before a new one is added; any other answer leaves the
        // existing tab as it is.
        ClearReportBasicUnitPriceAggregateTab();
        AddReportBasicUnitPriceAggregateTab();
      }
    }

    public static void ClearReportBasicUnitPriceAggregateTab() {
      // ToArray takes a snapshot of the matching windows, because removing them while enumerating
      // ToolWindows directly would change the collection in the middle of the loop.
      foreach (var tab in MainWindow.CtlDockSite_MainViewFull.ToolWindows.Where(x => x.Name.StartsWith(ReportBasicUnitPriceAggregateTabNamePrefix)).ToArray()) {
        MainWindow.CtlDockSite_MainViewFull.ToolWindows.Remove(tab);
        tab.Close();
        tab.Destroy();
      }

      RpIsReportBasicUnitPriceAggregateTabVisible.Value = false;
      ReportDocumentManagerUtility.ViewDispose(ReportBasicUnitPriceAggregateTabNamePrefix);
      // The null-conditional call skips disposal when no data manager exists.
      App.ReportManager.ReportBasicUnitPriceAggregateDataManager?.Dispose();
    }

    /// <summary>
    /// Starts false; it is set true when a tab is added and false when the tabs are cleared.
    /// </summary>
    public static ReactivePropertySlim<bool> RpIsReportBasicUnitPriceAggregateTabVisible { get; private set; } = new ReactivePropertySlim<bool>(false);
  }
}
