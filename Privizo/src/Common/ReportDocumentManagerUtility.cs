/*
 * Manages report tabs whose Prism regions share a name prefix. It checks whether any such region
 * exists, looks up the single one, and disposes and unregisters their views. It also opens a new
 * tool window in the main window's tabbed MDI host. All lookups go through the application-wide
 * region manager and main window and match with StartsWith, so every region whose name begins with
 * the prefix counts as part of the same report.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Prism.Common;
using Prism.Regions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Privizo.Common
{
    public static class ReportDocumentManagerUtility
    {
        /// <summary>
        /// サフェックス付きのリージョン取得のボイラープレートを短くする
        /// </summary>
        static IRegionManager PrivizoRegionManager => App.PrivizoRegionManager;

        /// <summary>
        /// 開いているドキュメントタブがあるかどうか
        /// </summary>
        /// <param name="prefix">プレフィックス</param>
        /// <returns></returns>
        public static bool ExistsAnyReportTab(string prefix)
        {
            // This is a prefix match, not an equality test: with prefix "Report", regions named
            // "Report1" and "ReportSummary" both make this true.
            return PrivizoRegionManager.Regions.Any(x => x.Name.StartsWith(prefix));
        }
        static Privizo.View.MainWindow MainWindow => App.PrivizoMainWindow;

                /// <summary>
        /// 表示済のViewのDispose処理
        /// </summary>
        /// <param name="prefix"></param>
        public static void ViewDispose(string prefix)
        {
            //表示済の既存のビューを一度Dispose(Viewは閲覧のみで使用するため未表示かつ表示済のものがあることを考慮する)
            var regionArr = PrivizoRegionManager.Regions.Where(x => x.Name.StartsWith(prefix)).ToArray();
            foreach (var reg in regionArr)
            {
                PrivizoRegionManager.Regions.Remove(reg.Name); //未使用となったRegionをRegionManagerから削除する

                if (reg.Views != null)
                {
                    foreach (var item in reg.Views)
                    {
                        // Prism's helper calls Dispose on the view and on its DataContext, each
                        // only if it implements IDisposable.
                        MvvmHelpers.ViewAndViewModelAction<IDisposable>(item, d =>
                        {
                            d.Dispose();
                        });
                        reg.Deactivate(item);
                    }
                }
            }
        }
        #region 非extern共通処理
         /// <summary>
        /// リポートの確認ダイアログ表示
        /// </summary>
        /// <returns></returns>
        public static MessageBoxResult ConfirmationMessageBox(string tabName)
        {
            return MessageBox.Show(App.PrivizoMainWindow, "現在の" + tabName +"を破棄して、ドキュメントを取り込みなおしますか？", "確認",
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Warning);
        }
        /// <summary>
        /// 開いたドキュメントタブの実体取得(非通知型)
        /// </summary>
        /// <returns></returns>
        public static IRegion GetCurrentReportTabDocumentRegion(string prefix)
        {
            var regions = PrivizoRegionManager.Regions.Where(x => x.Name.StartsWith(prefix)).ToArray();

            // At most one region may carry the prefix: no match returns null, and two or more
            // matches throw.
            if (regions.Count() > 1)
            {
                throw new Exception("Documentタブが複数存在することが想定されていません。");
            }

            return regions.FirstOrDefault();
        }

        /// <summary>
        /// ウインドウをアクティベート
        /// </summary>
        /// <param name="prifix"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ToolWindow WindowActivate(string prifix, string name)
        {
            // The window can be dragged, closed or turned into a document but never docked to a
            // side, and it is created in the full main-view dock site.
            var toolWindow = new ToolWindow(MainWindow.CtlDockSite_MainViewFull)
            {
                Name = prifix,
                Title = name,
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
            var parent = MainWindow.CtlTbdMdiHost.Child as TabbedMdiContainer;
            if (parent == null) { throw new Exception(); }

            // When the container is empty, the window is docked into it at the Top side; otherwise
            // it joins the existing windows as another tab.
            if (parent.Windows.Any())
            {
                parent.Windows.Add(toolWindow);
            }
            else
            {
                toolWindow.Dock(parent, ActiproSoftware.Windows.Controls.Side.Top);
            }
            // Activating makes the new tab the selected one before it is returned.
            toolWindow.Activate();
            return toolWindow;
        }

        #endregion
    }
}
