/*
 * Manages the main window's dockable tool panels and its open and close behaviour. Each panel is
 * created lazily on its first Switch call: CreateToolWindow builds a ToolWindow on the dock site,
 * binds it to a Prism region and records it in Panels, and the caller then navigates that region
 * to the panel's view. Later Switch calls only reopen and activate the stored window, until
 * ClearToolWindows unregisters the regions, disposes the views and nulls every field so the next
 * call builds them again. OnContentRendered binds the dock site's active window to the view model,
 * which drives the CanAttach toggling. On close, unsaved work is confirmed, caches are saved and
 * the window position is stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using Prism.Regions;
using Privizo.Common;
using Privizo.Common.Windows;
using Privizo.Function.AutoDownloadSetting.View;
using Privizo.Function.DaikaHyouSentaku.View;
using Privizo.Function.KisoTankaSentaku.View;
using Privizo.Function.OldDataDownload.View;
using Privizo.Function.PropertyPanel.View;
using Privizo.Function.UnitPriceKindSetting.View;
using Privizo.Model.Location.Entities;
using Privizo.Panels.BasicUnitPriceAggregatePanel.View;
using Privizo.Panels.ClassificationTreePanel.View;
using Privizo.Panels.ExpenseKindSettingPanel.View;
using Privizo.Panels.HistoryPanel.View;
using Privizo.Panels.InverseCalculationPanel.View;
using Privizo.Panels.SimulationPanel.View;
using Privizo.Panels.StackSearchPanel.View;
using Privizo.Properties;
using Privizo.ViewModel;
using Privizo.ViewModel.Common;

namespace Privizo.View{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window{
        /// <summary>
        /// Every tool window made by CreateToolWindow and not yet cleared. Drag guides and
        /// CanAttach use it to tell tool panels apart from documents and other docking windows.
        /// </summary>
        private List<ToolWindow> Panels { get; set; } = new List<ToolWindow>();

        /// <summary>
        /// Each panel field stays null until its Switch method first runs and is set back to null
        /// by ClearToolWindows; the null check is what decides between creating a panel and
        /// reopening it.
        /// </summary>
        private ToolWindow BasicUnitPriceSelectPanel { get; set; }      // 基礎単価選択パネルWindow
        private ToolWindow PriceTableSelectPanel { get; set; }      // 代価表選択パネルWindow
        private ToolWindow ExpenseKindSettingPanel { get; set; }            // 経費区分設定パネルWindow
        private ToolWindow PropertyPanel { get; set; }      // プロパティーパネルWindow
        private ToolWindow ErrorPanel { get; set; }     // 未設定項目集計パネルWindow
        private ToolWindow SimulationPanel { get; set; }        // シミュレーションパネルWindow
        private ToolWindow InverseCalculationPanel { get; set; }        // 逆算機能パネルWindow
        private ToolWindow UchiwakeSyuukeiPanel { get; set; }       // 内訳集計パネルWindow
        private ToolWindow UnitPriceSummaryPanel { get; set; }      // 単価区分別表示パネルWindow
        private ToolWindow HistoryPanel { get; set; }       // 編集ヒストリーパネルWindow
        private ToolWindow StackSearchPanel { get; set; }       // 積上検索パネルWindow
        private ToolWindow DebugPanel { get; set; }     // デバッグパネルWindow

        /// <summary>
        /// Raised for every dock site closing event before this window's own handling; a subscriber
        /// that sets Handled or Cancel stops the rest of CtlDockSite_MainViewFull_WindowsClosing.
        /// </summary>
        public event EventHandler<DockingWindowsEventArgs> DockSiteWindowClosing;

        public MainWindow() {
            this.InitializeComponent();
        }

        /// <summary>
        /// A direct cast of DataContext, so the DataContext must already be a MainWindowViewModel
        /// before any handler that uses it runs; any other value makes the cast throw.
        /// </summary>
        public MainWindowViewModel ViewModel {
            get => (MainWindowViewModel)this.DataContext;
        }



        private void FileMenuItem_SubmenuOpened(object sender, RoutedEventArgs e) {
            this.ViewModel.FileMenuItem_SubmenuOpened();
        }

        /// <summary>
        /// A Cancel answer keeps the window open and skips all saving below; any other answer lets
        /// the close go on.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {

            // 保存確認
            var result = this.ViewModel.ConfirmSavingChanges();
            if (result == MessageBoxResult.Cancel) {
                e.Cancel = true;
            }

            // The two recent stack caches are saved on every close, and the recent file list only
            // when a construction manager is loaded, because it needs that construction's expense
            // data.
            if (!e.Cancel) {

                // 代価表積上要素最近使用キャッシュを強制保存
                App.PrivizoMainWindowViewModel.PriceTableRecentStackOrderer.Save();

                // 基礎単価積上要素最近使用キャッシュを強制保存
                App.PrivizoMainWindowViewModel.BasicUnitPriceRecentStackOrderer.Save();

                // 最近使用ファイルキャッシュを強制保存
                var cm = App.RpConstructionManager.Value;
                if(cm != null) {
                    Files.RecentFile.Save(cm.Construction.Expense, true);
                }
                
                // ウィンドウ位置保存
                var ws = new WindowSettings();
                // The position is captured into a new WindowSettings and written to user settings,
                // and OnSourceInitialized reads it back on the next start.
                ws.Save(this);
                Settings.Default.MainWindowSetting = ws; Settings.Default.Save();
                
            }
        }

        /// <summary>
        /// Restoring here, after the window handle exists but before the window is shown, keeps it
        /// from appearing first at its default position. On a first run the setting is null and the
        /// default position stays.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);

            // ウィンドウ位置復元
            Settings.Default.MainWindowSetting?.Load(this);
        }

        /// <summary>
        /// アプリ終了
        /// </summary>
        private void CloseApp_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// 単価区分設定画面を開く
        /// </summary>
        public void ShowUnitPriceKindSetting() {
            // Each dialog is owned by the main window, kept out of the taskbar and shown modally;
            // the using block disposes it once ShowDialog returns.
            using(var f = new UnitPriceKindSettingView()) {
                f.ShowInTaskbar = false;
                f.Owner = App.PrivizoMainWindow;
                f.ShowDialog();
            }
        }

        /// <summary>
        /// 旧労務単価ファイルダウンロード画面を開く
        /// </summary>
        public void ShowOldDataDownload() {
            using(var f = new OldDataDownloadView()) {
                f.ShowInTaskbar = false;
                f.Owner = App.PrivizoMainWindow;
                f.ShowDialog();
            }
        }
        /// <summary>
        /// 自動ダウンロード設定画面を開く
        /// </summary>
        public void ShowAutoDownloadSetting() {
            // The false argument is passed to the view's constructor; its meaning lies inside
            // AutoDownloadSettingView.
            using(var f = new AutoDownloadSettingView(false)) {
                f.ShowInTaskbar = false;
                f.Owner = App.PrivizoMainWindow;
                f.ShowDialog();
            }
        }

        /// <summary>
        /// Throws only when ExistsUnitPriceKindDB is exactly false. If no construction manager is
        /// loaded, the null-conditional gives null, null == false is false, and no exception is
        /// thrown.
        /// </summary>
        private void CheckNavigatableToPanel() {

            // 単価区分で指定されているDBファイルを所持しているか調べる
            if(App.RpConstructionManager.Value?.Construction.ExistsUnitPriceKindDB.Value == false) {
                throw new Exception("単価区分で指定されているDBファイルを所持していない。もしくは工事情報未設定。");
            }
        }

        /// <summary>
        /// [ヒストリー]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelHistory() {

            // First call: create the window docked to the left and navigate its region to the
            // view. Later calls: reopen it if closed and activate it.
            if(this.HistoryPanel == null) {

                this.HistoryPanel = this.CreateToolWindow("ヒストリー", ViewRegions.PanelHistory, Side.Left);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelHistory, nameof(HistoryPanelView));

            } else {
                this.SwitchPanel(this.HistoryPanel);
            }
        }

        /// <summary>
        /// [基礎単価選択]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelKisoTankaSentaku() {

            // Runs before the null check, so a failed check throws both on first creation and on
            // reopening, and the panel is never shown.
            this.CheckNavigatableToPanel();

            if(this.BasicUnitPriceSelectPanel == null) {

                this.BasicUnitPriceSelectPanel = this.CreateToolWindow("基礎単価選択", ViewRegions.PanelKisoTankaSentaku, Side.Right);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelKisoTankaSentaku, nameof(KisoTankaSentakuView));
            } else {
                this.SwitchPanel(this.BasicUnitPriceSelectPanel);
            }
        }

        /// <summary>
        /// [基礎単価選択]のカレントの階層をリフレッシュする。
        /// </summary>
        public void RefreshPanelKisoTankaSentaku() {
            // Does nothing while the panel has never been created or its content is not yet a
            // KisoTankaSentakuView.
            if(this.BasicUnitPriceSelectPanel?.Content is KisoTankaSentakuView view) {
                view.RefreshCurrentHierarchy();
            }
        }

        public void RefreshPanelDaikaSentaku() {
            // The tree view is expected as the first child of CtlMainGrid; when that child is some
            // other view, nothing is refreshed.
            if(this.PriceTableSelectPanel?.Content is DaikaSentakuView view) {
                if(view.CtlMainGrid.Children[0] is DaikaSentakuTableView treeView) {
                    treeView.RefreshCurrentHierarchy();
                }
            }
        }

        /// <summary>
        /// [基礎単価選択]のルート階層をリフレッシュする。
        /// </summary>
        public void RefreshPanelKisoTankaSentakuRootHierarchy() {
            if(this.BasicUnitPriceSelectPanel?.Content is KisoTankaSentakuView view) {
                view.RefreshRootHierarchyCategories();
            }
        }

        /// <summary>
        /// [代価表選択]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelDaikaHyouSentaku() {

            this.CheckNavigatableToPanel();

            if(this.PriceTableSelectPanel == null) {

                this.PriceTableSelectPanel = this.CreateToolWindow("代価表選択", ViewRegions.PanelDaikaHyouSentaku, Side.Right);

                // Prism reads the query string as a navigation parameter, so the view receives
                // path=new when it is first created.
                var path = "?path=new";       // 新規パネルに遷移する

                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelDaikaHyouSentaku, nameof(DaikaSentakuView) + path);

            } else {
                this.SwitchPanel(this.PriceTableSelectPanel);
            }
        }

        /// <summary>
        /// [経費区分設定]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelExpenseKindSetting() {

            if(this.ExpenseKindSettingPanel == null) {

                this.ExpenseKindSettingPanel = this.CreateToolWindow("経費区分設定", ViewRegions.PanelKeihiKubunSettei, Side.Right);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelKeihiKubunSettei, nameof(ExpenseKindSettingPanelView));
            } else {
                this.SwitchPanel(this.ExpenseKindSettingPanel);
            }
        }

        /// <summary>
        /// [プロパティー]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelProperty() {

            // The property panel's title can later be replaced by ChangePropertyPanelTitle, which
            // does nothing until this method has created the window.
            if(this.PropertyPanel == null) {

                this.PropertyPanel = this.CreateToolWindow("プロパティ", ViewRegions.PanelProperty, Side.Right);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelProperty, nameof(PropertyPanelView));
            }else {
                this.SwitchPanel(this.PropertyPanel);
            }
        }

        /// <summary>
        /// [未設定・確認項目]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelError() {

            if(this.ErrorPanel == null) {

                this.ErrorPanel = this.CreateToolWindow("未設定・確認項目集計", ViewRegions.PanelError, Side.Bottom);
                // The error panel view is named by its full namespace because a field in this
                // class is also called ErrorPanel.
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelError, nameof(Function.Panels.ErrorPanel.View.ErrorPanelView));
            } else {
                this.SwitchPanel(this.ErrorPanel);
            }
        }

        /// <summary>
        /// [シミュレーション]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelSimulation() {

            if(this.SimulationPanel == null) {

                this.SimulationPanel = this.CreateToolWindow("シミュレーション", ViewRegions.PanelSimulation, Side.Bottom);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelSimulation, nameof(SimulationPanelView));
            } else {
                this.SwitchPanel(this.SimulationPanel);
            }
        }

        /// <summary>
        /// [逆算機能]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelInverseCalculation() {

            if(this.InverseCalculationPanel == null) {

                this.InverseCalculationPanel = this.CreateToolWindow("逆計算", ViewRegions.PanelInverseCalculation, Side.Bottom);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelInverseCalculation, nameof(InverseCalculationPanelView));
            } else {
                this.SwitchPanel(this.InverseCalculationPanel);
            }
        }

        /// <summary>
        /// [内訳集計]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelClassificationSummary() {

            if(this.UchiwakeSyuukeiPanel == null) {

                this.UchiwakeSyuukeiPanel = this.CreateToolWindow("内訳集計", ViewRegions.PanelUchiwakeSyuukei, Side.Left);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelUchiwakeSyuukei, nameof(ClassificationTreePanelView));

            } else {
                this.SwitchPanel(this.UchiwakeSyuukeiPanel);
            }
        }

        /// <summary>
        /// [単価集計]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelUnitPriceSummary() {

            // Docks at the bottom, so CreateToolWindow gives it a docked height of 600.
            if(this.UnitPriceSummaryPanel == null) {
                this.UnitPriceSummaryPanel = this.CreateToolWindow("基礎単価集計", ViewRegions.PanelUnitPriceSummary, Side.Bottom);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelUnitPriceSummary, nameof(BasicUnitPriceAggregatePanelView));

            } else {
                this.SwitchPanel(this.UnitPriceSummaryPanel);

            }
        }

        /// <summary>
        /// [積上検索]パネルの表示切換を行う。
        /// </summary>
        public void SwitchStackSearchPanel() {
            // On reopening, focus goes straight to the search box so the user can type at once;
            // the first creation only navigates.
            if(StackSearchPanel == null) {
                StackSearchPanel = CreateToolWindow("積上検索", ViewRegions.PanelStackSearch, Side.Bottom);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelStackSearch, nameof(StackSearchPanelView));
            } else {
                SwitchPanel(StackSearchPanel);
                (StackSearchPanel.Content as StackSearchPanelView).ForcusSearchTextBox();
            }

            // Called on both branches, after the panel is shown, to reset the row hit-test state
            // kept by DocumentManager.
            DocumentManager.ResetIsHitTestVisibleRow();
        }

        /// <summary>
        /// [デバッグ]パネルの表示切換を行う。
        /// </summary>
        public void SwitchPanelDebug() {

            if(this.DebugPanel == null) {

                this.DebugPanel = this.CreateToolWindow("デバッグ", ViewRegions.PanelDebug, Side.Bottom);
                App.PrivizoRegionManager.RequestNavigate(ViewRegions.PanelDebug, nameof(Function.Panels.DebugPanel.View.DebugPanelView));
            } else {
                this.SwitchPanel(this.DebugPanel);
            }
        }

        /// <summary>
        /// パネルの表示を切り換える
        /// </summary>
        private void SwitchPanel(ToolWindow panel) {
            // A closed ToolWindow keeps its content and region, so Open brings back the same view
            // without navigating again; Activate then brings it to the front in both cases.
            if(panel.IsOpen) {
                panel.Activate();
            } else {
                panel.Open();
                panel.Activate();
            }
        }

        /// <summary>
        /// ツールウインドウを作成する。
        /// </summary>
        /// <param name="title"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        private ToolWindow CreateToolWindow(string title, string reagionName, ActiproSoftware.Windows.Controls.Side side) {

            // Passing the dock site to the constructor places the window in this dock site.
            // CanBecomeDocument is false, so a panel cannot be moved into the tabbed MDI area, and
            // CanDragToLinkedDockSites is false, so it stays in this dock site.
            var toolWindow = new ToolWindow(this.CtlDockSite_MainViewFull) {
                Title = title,
                CanAttach = true,
                CanClose = true,
                CanBecomeDocument = false,
                CanDragToLinkedDockSites = false,
                CanDock = true,
                FocusVisualStyle = null,
            };
            // The region name and manager are attached, then UpdateRegions makes Prism register
            // the region at once, so the caller's RequestNavigate right after this method can find
            // it. Reversing that order would leave navigation with no region of that name.
            RegionManager.SetRegionName(toolWindow, reagionName);
            RegionManager.SetRegionManager(toolWindow, App.PrivizoRegionManager);
            RegionManager.UpdateRegions();
            this.Panels.Add(toolWindow);

            // Only one dimension of the size is used: width for Left and Right, height for Top and
            // Bottom. So Right gets a 756 width, Bottom a 600 height and Left a 250 width; Top
            // throws. Each supported side also sets DefaultDockSide.
            if(side == ActiproSoftware.Windows.Controls.Side.Right) {
                toolWindow.ContainerDockedSize = new Size(756, 600);      // ContainerDockedSizeはSideがLeftとRightの時はWidth、TopとBottomの時はHeightのみ指定する
                toolWindow.DefaultDockSide = ActiproSoftware.Windows.Controls.Side.Right;
            } else if(side == ActiproSoftware.Windows.Controls.Side.Bottom) {
                toolWindow.ContainerDockedSize = new Size(756, 600);      // ContainerDockedSizeはSideがLeftとRightの時はWidth、TopとBottomの時はHeightのみ指定する
                toolWindow.DefaultDockSide = ActiproSoftware.Windows.Controls.Side.Bottom;
            } else if(side == ActiproSoftware.Windows.Controls.Side.Left) {
                toolWindow.ContainerDockedSize = new Size(250, 600);      // ContainerDockedSizeはSideがLeftとRightの時はWidth、TopとBottomの時はHeightのみ指定する
                toolWindow.DefaultDockSide = ActiproSoftware.Windows.Controls.Side.Left;
            } else {
                throw new NotImplementedException();
            }

            toolWindow.Activate();
            return toolWindow;
        }

        /// <summary>
        /// ツールウインドウをクリアする。
        /// </summary>
        public void ClearToolWindows() {

            // Shared by the ViewAndViewModelAction calls below, which run it on the view and on
            // its view model, each only when it implements IDisposable.
            Action<IDisposable> disposeViewAction = (IDisposable d) => {
                d.Dispose();
            };

            // Each panel is torn down in the same order: its region is removed from the region
            // manager and regions are updated, it leaves Panels, its content is disposed, the
            // window is destroyed, and the field is nulled so the next Switch call recreates the
            // window and registers the same region name again.
            if(this.BasicUnitPriceSelectPanel != null) {

                // The first two panels dispose only their content view when it implements
                // IDisposable; the panels after them also dispose the view model through
                // ViewAndViewModelAction.
                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelKisoTankaSentaku);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.BasicUnitPriceSelectPanel);

                (this.BasicUnitPriceSelectPanel.Content as IDisposable)?.Dispose();
                this.BasicUnitPriceSelectPanel.Destroy();
                this.BasicUnitPriceSelectPanel = null;
            }

            if(this.PriceTableSelectPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelDaikaHyouSentaku);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.PriceTableSelectPanel);

                (this.PriceTableSelectPanel.Content as IDisposable)?.Dispose();
                this.PriceTableSelectPanel.Destroy();
                this.PriceTableSelectPanel = null;
            }

            if(this.ExpenseKindSettingPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelKeihiKubunSettei);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.ExpenseKindSettingPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.ExpenseKindSettingPanel.Content, disposeViewAction);
                this.ExpenseKindSettingPanel.Destroy();
                this.ExpenseKindSettingPanel = null;
            }

            if(this.PropertyPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelProperty);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.PropertyPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.PropertyPanel.Content, disposeViewAction);
                this.PropertyPanel.Destroy();
                this.PropertyPanel = null;
            }

            if(this.SimulationPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelSimulation);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.SimulationPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.SimulationPanel.Content, disposeViewAction);
                this.SimulationPanel.Destroy();
                this.SimulationPanel = null;
            }

            if(this.InverseCalculationPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelInverseCalculation);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.InverseCalculationPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.InverseCalculationPanel.Content, disposeViewAction);
                this.InverseCalculationPanel.Destroy();
                this.InverseCalculationPanel = null;
            }

            if(this.UchiwakeSyuukeiPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelUchiwakeSyuukei);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.UchiwakeSyuukeiPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.UchiwakeSyuukeiPanel.Content, disposeViewAction);
                this.UchiwakeSyuukeiPanel.Destroy();
                this.UchiwakeSyuukeiPanel = null;
            }

            if(this.UnitPriceSummaryPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelUnitPriceSummary);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.UnitPriceSummaryPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.UnitPriceSummaryPanel.Content, disposeViewAction);
                this.UnitPriceSummaryPanel.Destroy();
                this.UnitPriceSummaryPanel = null;
            }

            if(this.HistoryPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelHistory);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.HistoryPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.HistoryPanel.Content, disposeViewAction);
                this.HistoryPanel.Destroy();
                this.HistoryPanel = null;
            }

            if(this.StackSearchPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelStackSearch);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.StackSearchPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.StackSearchPanel.Content, disposeViewAction);
                this.StackSearchPanel.Destroy();
                this.StackSearchPanel = null;
            }

            if(this.ErrorPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelError);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.ErrorPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.ErrorPanel.Content, disposeViewAction);
                this.ErrorPanel.Destroy();
                this.ErrorPanel = null;
            }

            if(this.DebugPanel != null) {

                App.PrivizoRegionManager.Regions.Remove(ViewRegions.PanelDebug);
                RegionManager.UpdateRegions();
                this.Panels.Remove(this.DebugPanel);

                Prism.Common.MvvmHelpers.ViewAndViewModelAction(this.DebugPanel.Content, disposeViewAction);
                this.DebugPanel.Destroy();
                this.DebugPanel = null;
            }
        }

        /// <summary>
        /// プロパティパネルのタイトルを変更する
        /// </summary>
        /// <param name="title"></param>
        public void ChangePropertyPanelTitle(string title) {
            // Before the property panel is first created there is no window to rename, so the
            // title is not applied.
            if(PropertyPanel != null) {
                PropertyPanel.Title = title;
            }
        }

        /// <summary>
        /// 場所指定してパネルに表示を切り替える
        /// </summary>
        /// <param name="location"></param>
        public void SwitchPanelByLocation(BaseLocationPathEntity location) {

            // The matching Switch method runs first, so the panel exists and is open when its view
            // is told to select the location; that Switch method can also throw its navigation
            // check. Location types other than these two are ignored.
            if(location is BasicUnitPriceLocationPathEntity basicUnitPriceLocation) {

                this.SwitchPanelKisoTankaSentaku();
                (this.BasicUnitPriceSelectPanel.Content as KisoTankaSentakuView).RefreshSelectionByLocation(basicUnitPriceLocation);
            
            } else if(location is PriceTableLocationPathEntity priceTableLocation) {

                this.SwitchPanelDaikaHyouSentaku();
                (this.PriceTableSelectPanel.Content as DaikaSentakuView).RefreshSelectionByLocation(priceTableLocation);
            }
        }

        /// <summary>
        /// [未使用登録単価]の項目にフォーカスする。
        /// </summary>
        public void SwitchPanelByUnusedRegistrationBasicUnitPrice() {
            // Same order as SwitchPanelByLocation: create or open the basic unit price panel
            // first, then move its selection to the registered unit price entry.
            this.SwitchPanelKisoTankaSentaku();
            (this.BasicUnitPriceSelectPanel.Content as KisoTankaSentakuView).RefreshSelectionRegistrationBasicUnitPrice();
        }

        /// <summary>
        /// Runs once the window's content has first rendered; UpdateRegions now attaches the
        /// regions declared in the view to their content.
        /// </summary>
        private void OnContentRendered(object sender, EventArgs e) {

            // リージョンをビューのコンテンツに割り当てる為の処理
            RegionManager.UpdateRegions();

            // ドッキングウインドウのロード時に割り当てられるウインドウが代入されるプロパティをBindingする
            this.CtlDockSite_MainViewFull.SetBinding(ActiproSoftware.Windows.Controls.Docking.DockSite.ActiveWindowProperty
                                                    , new System.Windows.Data.Binding("RpActiveDockWin.Value") { Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });

            // The two-way binding lets the view model read and set the dock site's active window;
            // the handler below reacts whenever that value changes.
            this.ViewModel.RpActiveDockWin.PropertyChanged += this.RpActiveDockWin_PropertyChanged;
            DummyGrid.Visibility = Visibility.Collapsed;        // ウインドウ最下段にあるDummyGridは表示時しない
        }

        /// <summary>
        /// Applies one CanAttach value to all panels: when a tool panel becomes active every panel
        /// may be attached to others by drag and drop, and when a document or other window becomes
        /// active none may.
        /// </summary>
        private void RpActiveDockWin_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {

            // 最後にDockしているのがパネルだった場合、他のパネルをDragDropでくっつける事を許可する
            if(!(sender is Reactive.Bindings.ReactiveProperty<DockingWindow> prop)) return;
            // A null active window leaves the last CanAttach setting in place.
            if(prop.Value == null) return;

            var b = this.Panels.Contains(prop.Value);

            foreach(var p in this.Panels) {
                p.CanAttach = b;
            }
        }

        /// <summary>
        /// Outside subscribers run first. When the app is already force closing, nothing else is
        /// done, so the close that RcClose starts below does not ask again.
        /// </summary>
        private void CtlDockSite_MainViewFull_WindowsClosing(object sender, DockingWindowsEventArgs e) {
            if(!(sender is DockSite)) {
                throw new ArgumentException();
            }
            
            DockSiteWindowClosing?.Invoke(sender, e);
            if(e.Handled || e.Cancel) return;

            // アプリ終了時は何もしない
            if(App.RpIsForceClose.Value) return;

            // 雛形閉じる場合は終了確認
            if(e.Windows.Any(x => x.Name.StartsWith("CtlTab"))) {

                // ["CtlTab～"のウインドウをアクティブにする
                App.PrivizoMainWindow.CtlDockSite_MainViewFull.ToolWindows.FirstOrDefault(x => x.Name.StartsWith("CtlTab"))?.Activate();


                // 保存確認処理
                if(this.ViewModel.ConfirmSavingChanges() == MessageBoxResult.Cancel) {
                    // A Cancel answer keeps the template tab open. Any other answer sets the
                    // force-close flag first, so the closing events raised by RcClose skip this
                    // handler, and then runs the view model's close command.
                    e.Cancel = true;
                } else {
                    App.RpIsForceClose.Value = true;
                    App.PrivizoMainWindowViewModel.RcClose.Execute();
                }

            } else if(e.Windows.Any(x => x.Name.StartsWith("CtlReportTab"))) {
                // Closing a report tab only clears the report manager's tab state; the close
                // itself is not cancelled.
                ReportDocumentManager.ClearReportTab();

            } else if(e.Windows.Any(x => x.Name.StartsWith("CtlReportBasicUnitPriceAggregateTab"))) {
                ReportBasicUnitPriceAggregateDocumentManager.ClearReportBasicUnitPriceAggregateTab();
            }   
        }

        /// <summary>
        /// The dock site's active window stands for the window being dragged. A tool panel may dock
        /// at the outer left or right or in the center; any other window, such as a document tab,
        /// only in the center.
        /// </summary>
        private void CtlDockSite_MainViewFull_WindowsDragOver(object sender, DockingWindowsDragOverEventArgs e) {

            // ドラッグしようとしているウインドウがツールウインドウだった場合、中央か左右にガイドを表示する
            if(this.Panels.Contains((sender as DockSite).ActiveWindow)) {
                e.AllowedDockGuideKinds = DockGuideKinds.OuterLeft | DockGuideKinds.OuterRight | DockGuideKinds.Center;
            } else {
                e.AllowedDockGuideKinds = DockGuideKinds.Center;
            }
        }
    }
}
