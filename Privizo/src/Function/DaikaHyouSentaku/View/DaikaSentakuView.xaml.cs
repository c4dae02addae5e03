/*
 * Keeps a Grid whose children match the ScreenLayerManager's stack of screen layers one for one:
 * child i is the view built for layer i, and only the top child is visible. The constructor gives
 * the view model two callbacks. One puts a price-list layer on an empty stack. The other brings
 * the grid in line with the stack after every change, then sets footer and count visibility,
 * button states and focus from the top screen. Dispose removes those callbacks and tears down the
 * children from the top. The file also holds a DataGrid scroll action and cell template selectors
 * that pick a basic or an estimated unit price template for each material row.
 */
using Prism.Mvvm;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Function.DaikaHyouSentaku.ViewModel.MaterialSelections;
using Privizo.Model.Location.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Privizo.Function.DaikaHyouSentaku.View {
    /// <summary>
    /// DaikaSentakuView.xaml の相互作用ロジック
    /// </summary>
    public partial class DaikaSentakuView : UserControl, IDisposable {
        /// <summary>
        /// ViewModelObj is created by the XAML DataContext, so it exists only after
        /// InitializeComponent; the callbacks must be wired after that call.
        /// </summary>
        public DaikaSentakuView() {
            InitializeComponent();
            // ViewModelとViewの接続
            this.ViewModelObj.ShowDaikaSentakuTableView = this.ShowDaikaSentakuTableView;
            // This is a plain assignment, so it replaces any callback already set. The manager
            // passes itself to the handler, which rebuilds the grid from it.
            this.ViewModelObj.PriceTableSelectionManager.ScreenLayerManager.CollectionChangeRaise = this.ScreenLayerManagerCollectionChangeRaised;
        }

        /// <summary>
        /// Set once by Dispose(bool), so a second Dispose call does nothing.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// 価格表一覧のViewごとの購読
        /// </summary>
        private readonly Dictionary<DaikaSentakuTableView, List<IDisposable>> tableSubscriptions = new Dictionary<DaikaSentakuTableView, List<IDisposable>>();

        /// <summary>
        /// 価格表一覧に戻った際、指定したロケーションを選択する
        /// </summary>
        /// <param name="location">選択するロケーション</param>
        public void RefreshSelectionByLocation(PriceTableLocationPathEntity location) {
            // A null location, an empty grid or a bottom child that is not the price list all
            // return without touching the stack or the focus.
            if (location == null) {
                return;
            }
            if (this.CtlMainGrid.Children.Count == 0) {
                return;
            }
            var table = this.CtlMainGrid.Children[0] as DaikaSentakuTableView;
            if (table == null) {
                return;
            }
            if (this.CtlMainGrid.Children.Count > 0) {
                // The stack goes back to its home layer first, so the change callback can remove
                // the views above the list before its selection is refreshed.
                this.ViewModelObj.PriceTableSelectionManager.ScreenLayerManager.ReturnHome();
            }
            table.RefreshSelectionByLocation(location);
            // Focus moves to the list's lower grid, so the keyboard works on the list again after
            // returning.
            table.CtlLowerDataGrid.Focus();
        }

        /// <summary>
        /// 価格表一覧を表示する
        /// </summary>
        private void ShowDaikaSentakuTableView() {
            // Any existing layer makes this do nothing, so repeated calls never push a second list
            // on top of the stack.
            if (this.ViewModelObj.PriceTableSelectionManager.ScreenLayerManager.ScreenLayers.Count() > 0) {
                return;
            }
            var source = new TableScreenSourceEntity();
            // A fresh Guid gives each pushed layer its own stack id.
            var node = new PriceTableDetailNodeScreenSourceEntity(new StackIdElement(Guid.NewGuid()), source);
            // Pushing the layer leads the manager to call
            // ScreenLayerManagerCollectionChangeRaised, and that handler creates the table view.
            this.ViewModelObj.PriceTableSelectionManager.ScreenLayerManager.GoToNext(node);
        }

        /// <summary>
        /// 画面レイヤー情報が更新された場合、画面の表示を切り替える
        /// </summary>
        /// <param name="manager">画面レイヤー情報</param>
        private void ScreenLayerManagerCollectionChangeRaised(ScreenLayerManager manager) {
            // An empty stack returns before any reconciling. On the paths below the grid always
            // ends with at least one child, so the Count - 1 index used later never sees an empty
            // grid.
            if (manager.ScreenLayers.Count() == 0) {
                return;
            }
            // 画面レイヤーの数と表示されている画面の数が一致していない
            if (this.CtlMainGrid.Children.Count < manager.ScreenLayers.Count()) {
                // 新しく追加する
                foreach (var screenLayer in manager.ScreenLayers.Skip(this.CtlMainGrid.Children.Count)) {
                    // Skip passes over layers that already have a view. For example, with 1 child
                    // and 3 layers, views are built for layers 2 and 3 in stack order, which keeps
                    // child i paired with layer i.
                    switch (screenLayer.ScreenSource.ScreenType) {
                        case PriceTableSelectionScreenType.Table:
                            // Each table view model gets the main view model, and its handlers are
                            // attached before the view joins the grid.
                            var tableViewModel = new DaikaSentakuTableViewModel(this.ViewModelObj);
                            var tableView = new DaikaSentakuTableView(tableViewModel);
                            this.ProvideTableViewSettings(tableView, tableViewModel);
                            this.CtlMainGrid.Children.Add(tableView);
                            break;
                        case PriceTableSelectionScreenType.YardstickCondition:
                        // Yardstick and machine-operation conditions share one condition view.
                        // Like the package condition view, it also receives the PDF stack view
                        // model.
                        case PriceTableSelectionScreenType.MachineOperationCondition:
                            // 代価表条件
                            var yardstickView = new DaikaJyoukenView() {
                                MeisaiData = manager,
                            };
                            yardstickView.SetPDFStackViewModel(this.ViewModelObj.RpPDFStackViewModel.Value);
                            this.CtlMainGrid.Children.Add(yardstickView);
                            break;
                        case PriceTableSelectionScreenType.YardstickDetail:
                            // 単価明細
                            var bugakariView = new DaikaBugakariMeisaiView() {
                                MeisaiData = manager,
                            };
                            this.CtlMainGrid.Children.Add(bugakariView);
                            break;
                        case PriceTableSelectionScreenType.MaterialSelection:
                            // 基礎単価
                            var npSonotaView = new DaikaKisoTankaView() {
                                MeisaiData = manager,
                            };
                            this.CtlMainGrid.Children.Add(npSonotaView);
                            break;
                        case PriceTableSelectionScreenType.ConstructionPackageDetail:
                            // (BB)雑工事内訳
                            var sekopaMeisaiView = new DaikaSekopaMeisaiView() {
                                MeisaiData = manager,
                            };
                            this.CtlMainGrid.Children.Add(sekopaMeisaiView);
                            break;
                        case PriceTableSelectionScreenType.ConstructionPackageCondition:
                            // (BC)雑工事条件
                            var sekopaJyoukenView = new DaikaSekopaJyoukenView() {
                                MeisaiData = manager,
                            };
                            sekopaJyoukenView.SetPDFStackViewModel(this.ViewModelObj.RpPDFStackViewModel.Value);
                            this.CtlMainGrid.Children.Add(sekopaJyoukenView);
                            break;
                        case PriceTableSelectionScreenType.MachineOperationDetail:
                            // 機械単価
                            var kikaiMeisaiView = new DaikaKikaiMeisaiView() {
                                MeisaiData = manager,
                            };
                            this.CtlMainGrid.Children.Add(kikaiMeisaiView);
                            break;
                        // A screen type not handled above throws, so the grid and the stack never
                        // go out of step without notice.
                        default:
                            // 列挙型に存在しない値が指定されている
                            throw new Exception();
                    }
                }
            } else if (this.CtlMainGrid.Children.Count > manager.ScreenLayers.Count()) {
                // Children are removed from the top down to index ScreenLayers.Count. For example,
                // 4 children and 2 layers removes index 3 and then index 2; going in reverse keeps
                // the lower indices valid while removing.
                for (var i = this.CtlMainGrid.Children.Count - 1; i > manager.ScreenLayers.Count() - 1; i--) {
                    var tableView = this.CtlMainGrid.Children[i] as DaikaSentakuTableView;
                    if (tableView != null) {
                        // Table views have their delegates cleared before disposal, so a removed
                        // list no longer calls into the main view model.
                        this.RemoveTableViewSettings(tableView);
                    }
                    (this.CtlMainGrid.Children[i] as IDisposable)?.Dispose();
                    this.CtlMainGrid.Children.RemoveAt(i);
                }
            }
            // 画面を非表示にする
            foreach (UIElement item in this.CtlMainGrid.Children) {
                // Every screen is collapsed first, so only the top one is shown once it is made
                // visible again below.
                item.Visibility = Visibility.Collapsed;
            }

            // 最後の画面を表示する
            var lastScreen = this.CtlMainGrid.Children[this.CtlMainGrid.Children.Count - 1];
            // The exact type is compared, so only DaikaKisoTankaView hides the footer; a subclass
            // would still show it.
            if (lastScreen.GetType() == typeof(DaikaKisoTankaView)) {
                // 単価修正では表示しない
                this.ViewModelObj.RpIsFooterVisible.Value = false;
            } else {
                this.ViewModelObj.RpIsFooterVisible.Value = true;
            }
            // Being back on the list shows the result count, clears the fixed price-table
            // selection and clears the price table. This runs on every change that leaves the list
            // on top, including the first push.
            if (lastScreen.GetType() == typeof(DaikaSentakuTableView)) {
                // 一覧に戻った場合は件数を表示する
                this.ViewModelObj.RpIsResultCountVisible.Value = true;
                // 一覧に戻った場合は確定済みの価格表の選択を解除する
                this.ViewModelObj.RemoveSelectionFixedPriceTable();
                this.ViewModelObj.ClearPriceTable();
            } else {
                this.ViewModelObj.RpIsResultCountVisible.Value = false;
            }
            // Only the top of the stack is made visible.
            lastScreen.Visibility = Visibility.Visible;

            // Button enablement is recomputed after every stack change, once the visibility values
            // above have been set.
            this.ViewModelObj.ControlRegistrationButtonEnables();
            // Focus is moved only when the manager asks for it, and only for screens that
            // implement IDaikaNavigationTargetView.
            if (manager.IsFocusWhenCollectionChangeRaise) {
                var navigationTarget = lastScreen as IDaikaNavigationTargetView;
                if (navigationTarget != null) {
                    // FocusAny is queued at Render priority rather than called here, so it runs
                    // after this handler returns and the screen has become visible.
                    lastScreen.Dispatcher.BeginInvoke(new Action(navigationTarget.FocusAny), DispatcherPriority.Render);
                }
            }
        }

        /// <summary>
        /// 価格表一覧のViewに対してイベントハンドラを設定する
        /// </summary>
        /// <param name="table">価格表一覧のView</param>
        /// <param name="tableViewModel">価格表一覧のViewModel</param>
        private void ProvideTableViewSettings(DaikaSentakuTableView table, DaikaSentakuTableViewModel tableViewModel) {
            // The table view and its view model both receive the navigation delegate, so either
            // one can open a price table detail through the main view model.
            table.GoToPriceTableDetail = this.ViewModelObj.GoToPriceTable;
            tableViewModel.GoToPriceTableDetail = this.ViewModelObj.GoToPriceTable;
            tableViewModel.DataGridEnterDownAction = this.ViewModelObj.DataGridEnterDownActionImpl;
            // Page information from the table view model flows up to the main view model.
            var subscriptions = new List<IDisposable>();
            subscriptions.Add(tableViewModel.RcSetPageInformation.Subscribe(this.ViewModelObj.SetPageInformation));
            // The temporary registration button first runs the table's registration command in
            // this subscription, then the main view model's own handler in the next one.
            subscriptions.Add(this.ViewModelObj.RcTemporaryRegistrationButton.Subscribe(() => {
                tableViewModel.RcTemporaryRegistration.Execute();
            }));
            subscriptions.Add(this.ViewModelObj.RcTemporaryRegistrationButton.Subscribe(() => {
                this.ViewModelObj.OnTemporaryRegistrationButton();
            }));
            subscriptions.Add(this.ViewModelObj.RcPreviousList.Subscribe(() => {
                // Previous and next move one page from the current index, for example index 3
                // gives SetPage(2, 0) or SetPage(4, 0).
                tableViewModel.SetPage(this.ViewModelObj.RpCurrentPageIndex.Value - 1, 0);
            }));
            subscriptions.Add(this.ViewModelObj.RcNextList.Subscribe(() => {
                tableViewModel.SetPage(this.ViewModelObj.RpCurrentPageIndex.Value + 1, 0);
            }));
            this.tableSubscriptions[table] = subscriptions;

        }

        /// <summary>
        /// 価格表一覧のViewに対するイベントハンドラを除去する
        /// </summary>
        /// <param name="table">価格表一覧のView</param>
        private void RemoveTableViewSettings(DaikaSentakuTableView table) {
            // The casts assume the DataContext is the DaikaSentakuTableViewModel given at
            // construction.
            List<IDisposable> subscriptions;
            if (this.tableSubscriptions.TryGetValue(table, out subscriptions)) {
                foreach (var subscription in subscriptions) {
                    subscription.Dispose();
                }
                this.tableSubscriptions.Remove(table);
            }
            table.GoToPriceTableDetail = null;
            (table.DataContext as DaikaSentakuTableViewModel).GoToPriceTableDetail = null;
            (table.DataContext as DaikaSentakuTableViewModel).DataGridEnterDownAction = null;
        }

        /// <summary>
        /// Only the disposing path releases anything; either path marks the view disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposedValue) {
                if (disposing) {
                    // The callbacks are detached first, so the manager can no longer call into
                    // this view while its children are being torn down.
                    this.ViewModelObj.ShowDaikaSentakuTableView = null;
                    this.ViewModelObj.PriceTableSelectionManager.ScreenLayerManager.CollectionChangeRaise = null;
                    if (this.CtlMainGrid.Children.Count > 0) {
                        // Unlike the reconcile path, this loop also removes index 0, so the list
                        // view is cleaned up as well.
                        for (var i = this.CtlMainGrid.Children.Count - 1; i >= 0; i--) {
                            var tableView = (this.CtlMainGrid.Children[i] as DaikaSentakuTableView);
                            if (tableView != null) {
                                this.RemoveTableViewSettings(tableView);
                            }
                            (this.CtlMainGrid.Children[i] as IDisposable)?.Dispose();
                            this.CtlMainGrid.Children.RemoveAt(i);
                        }
                    }
                    (this.ViewModelObj as IDisposable)?.Dispose();
                }
                disposedValue = true;
            }
        }
        /// <summary>
        /// There is no finalizer, so Dispose(false) is never called from this class.
        /// </summary>
        public void Dispose() {
            Dispose(true);
        }
    }

    /// <summary>
    /// DataGridにスクロール動作を付与するアクション
    /// </summary>
    public class DataGridScrollAction : System.Windows.Interactivity.TriggerAction<DataGrid> {

        /// <summary>
        /// アクション実行時の処理
        /// </summary>
        /// <param name="parameter">引数（未使用）</param>
        protected override void Invoke(object parameter) {
            // The parameter is ignored. Scrolling happens only when a row is selected, which
            // brings that row into view.
            var dataGrid = this.AssociatedObject;
            if (dataGrid.SelectedItem != null) {
                dataGrid.ScrollIntoView(dataGrid.SelectedItem);
            }
        }
    }

    /// <summary>
    /// Base class for the material grid selectors. A row counts as an estimated unit price only
    /// when it is a PriceTableConditionMaterialSelectionListItemViewModel with IsEstimateUnitPrice
    /// set; null or any other item gives false and so the basic template.
    /// </summary>
    internal abstract class MaterialDataTemplateSelectorBase : DataTemplateSelector {

        /// <summary>
        /// 予定外単価かどうかを取得する
        /// </summary>
        /// <param name="item">材料一覧の値（材料一覧で利用される以外は来ない想定）</param>
        /// <returns>items引数の行の値が予定外単価かどうか</returns>
        public bool IsEstimateUnitPrice(object item) {
            var row = item as PriceTableConditionMaterialSelectionListItemViewModel;
            return row != null && row.IsEstimateUnitPrice;
        }
    }

    /// <summary>
    /// 材料選択画面　単価セルのテンプレートを切り替えるセレクタ
    /// </summary>
    internal class BasicUnitPriceUnitPriceCellTemplateSelector : MaterialDataTemplateSelectorBase {

        /// <summary>
        /// 本単価用のテンプレート
        /// </summary>
        public DataTemplate BasicUnitPriceTemplate { get; set; }

        /// <summary>
        /// 予定外単価用のテンプレート
        /// </summary>
        public DataTemplate EstimateUnitPriceTemplate { get; set; }

        /// <summary>
        /// 材料選択画面　単価セル用のテンプレートを取得する
        /// </summary>
        /// <param name="item">材料一覧の行データ</param>
        /// <param name="container">画面のオブジェクト（未使用）</param>
        /// <returns>テンプレートがnullでなければそのテンプレート、nullの場合nullが返される</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // An estimated-price row gets EstimateUnitPriceTemplate. Any other item gets
            // BasicUnitPriceTemplate, and an unset property returns null.
            if (base.IsEstimateUnitPrice(item)) {
                return this.EstimateUnitPriceTemplate;
            }
            return this.BasicUnitPriceTemplate;
        }
    }

    /// <summary>
    /// 材料選択画面　採用した材料コードセルのテンプレートを切り替えるセレクタ
    /// </summary>
    internal class SelectedMaterialCodeCellTemplateSelector : MaterialDataTemplateSelectorBase {

        /// <summary>
        /// 本単価用のテンプレート
        /// </summary>
        public DataTemplate BasicUnitPriceCodeCellTemplate { get; set; }

        /// <summary>
        /// 予定外単価用のテンプレート
        /// </summary>
        public DataTemplate EstimateUnitPriceCodeCellTemplate { get; set; }
                

        /// <summary>
        /// 材料選択画面　採用した材料コードセル用のテンプレートを取得する
        /// </summary>
        /// <param name="item">材料一覧の行データ</param>
        /// <param name="container">画面のオブジェクト（未使用）</param>
        /// <returns>テンプレートがnullでなければそのテンプレート、nullの場合nullが返される</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // The code cell follows the same test: estimated rows get the estimated code template,
            // all other items get the basic code template.
            if (base.IsEstimateUnitPrice(item)) {
                return this.EstimateUnitPriceCodeCellTemplate;
            }
            return this.BasicUnitPriceCodeCellTemplate;
        }
    }
    /// <summary>
    /// 材料選択画面　採用した材料単位セルのテンプレートを切り替えるセレクタ
    /// </summary>
    internal class SelectedMaterialUnitCellTemplateSelector : MaterialDataTemplateSelectorBase {

        /// <summary>
        /// 本単価用のテンプレート
        /// </summary>
        public DataTemplate SelectedMaterialUnitCellTemplate { get; set; }

        /// <summary>
        /// 予定外単価用のテンプレート
        /// </summary>
        public DataTemplate SelectedMaterialUnitCellEditTemplate { get; set; }
        
        /// <summary>
        /// 材料選択画面　採用した材料単位セル用のテンプレートを取得する
        /// </summary>
        /// <param name="item">材料一覧の行データ</param>
        /// <param name="container">画面のオブジェクト（未使用）</param>
        /// <returns>テンプレートがnullでなければそのテンプレート、nullの場合nullが返される</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // Estimated rows get the edit template for the unit cell; all other items get the
            // read-only template.
            if (base.IsEstimateUnitPrice(item)) {
                return this.SelectedMaterialUnitCellEditTemplate;
            }
            return this.SelectedMaterialUnitCellTemplate;
        }
    }

    /// <summary>
    /// 材料選択画面　採用した材料単価セルのテンプレートを切り替えるセレクタ
    /// </summary>
    internal class SelectedMaterialUnitPriceCellTemplateSelector : MaterialDataTemplateSelectorBase {

        /// <summary>
        /// 本単価用のテンプレート
        /// </summary>
        public DataTemplate SelectedMaterialUnitPriceCellTemplate { get; set; }

        /// <summary>
        /// 予定外単価用のテンプレート
        /// </summary>
        public DataTemplate SelectedMaterialUnitPriceCellEditTemplate { get; set; }
        
        /// <summary>
        /// 材料選択画面　採用した材料単価セル用のテンプレートを取得する
        /// </summary>
        /// <param name="item">材料一覧の行データ</param>
        /// <param name="container">画面のオブジェクト（未使用）</param>
        /// <returns>テンプレートがnullでなければそのテンプレート、nullの場合nullが返される</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            // Estimated rows get the edit template for the unit price cell; all other rows, and
            // items of other types, get the display template.
            if (base.IsEstimateUnitPrice(item)) {
                return this.SelectedMaterialUnitPriceCellEditTemplate;
            }
            return this.SelectedMaterialUnitPriceCellTemplate;
        }
    }
}
