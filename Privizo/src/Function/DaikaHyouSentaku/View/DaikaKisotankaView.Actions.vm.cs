/*
 * Drives the mouse and keyboard flow of the material picker. Three list grids sit on tabs 0 to 2,
 * a SelectItem grid holds the chosen material with its unit-price editor in column 2, and a
 * next-view button ends the flow. A double-click or Enter on a list runs the select command, then
 * moves focus to the unit-price editor when the first edited material IsEstimateUnitPrice, and
 * otherwise to the next button. Left and Right switch tabs, and Up in SelectItem returns to the
 * list grid. DoEvents pumps the dispatcher so that focus moves only after rendering, and it flags
 * IsInProcessOfRendering on the content meanwhile.
 */
namespace Privizo.Function.DaikaHyouSentaku.View
{
    using ActiproSoftware.Windows.Controls.Editors;
    using Privizo.Function.DaikaHyouSentaku.Model.Managers;
    using Privizo.Function.DaikaHyouSentaku.ViewModel;
    using Privizo.Function.DaikaHyouSentaku.ViewModel.MaterialSelections;
    using Privizo.Function.DaikaHyouSentaku.ViewModel.Utilities;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// 対価等作成画面のView
    /// </summary>
    public partial class DaikaKisoTankaView : UserControl, IDaikaNavigationTargetView
    {
        #region "04_イベント処理"
        /// <summary>ScreenLayerManager変更時</summary>
        /// <param name="dpObj">対象</param>
        /// <param name="e">対象</param>
        private static void MeisaiDataPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e)
        {
            ((dpObj as DaikaKisoTankaView).DataContext as DaikaKisoTankaViewModel).RpContent.Value = e.NewValue as ScreenLayerManager;
        }

        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the control re-enters the visual tree, so the view
            // model's Loaded may run more than once.
            ViewModelObj.Loaded();
        }
        /// <summary>コンテンツ</summary>
        /// <param name="sender">対象</param>
        /// <param name="e">対象</param>
        private void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Besides rebuilding the breadcrumbs, this restores the earlier selection after the
            // content changes.
            ScreenLayerManager smg_ViewModel = this.ViewModelObj.RpContent.Value;

            // パンくずリスト再生成
            BreadCrumbsUtility.CreateBreadCrumbs(this.CtlStkPnlBreadCrumbs, smg_ViewModel);

            // The checks run in a fixed priority: item list, then registration list, then original
            // list. Only the first non-null selection is restored. For example, if both
            // RpSelectedMaterial and RpSelectedOriginalMaterial are set, only CtlDataGridItemList
            // is reselected.
            if (this.ViewModelObj.RpSelectedMaterial.Value != null)
            {
                // 対象明細を再選択させる
                this.CtlDataGridItemList.SelectedValue = this.ViewModelObj.RpSelectedMaterial.Value;
                // Brings the restored row into view, which may be scrolled away in a long or
                // virtualized list.
                this.CtlDataGridItemList.ScrollIntoView(this.CtlDataGridItemList.SelectedValue);
                return;
            }
            else if (this.ViewModelObj.RpSelectedRegistrationMaterial.Value != null)
            {
                // 対象明細を再選択させる
                this.CtlDataGridRegistrationItemList.SelectedValue = this.ViewModelObj.RpSelectedRegistrationMaterial.Value;
                this.CtlDataGridRegistrationItemList.ScrollIntoView(this.CtlDataGridRegistrationItemList.SelectedValue);
                return;
            }
            else if (this.ViewModelObj.RpSelectedOriginalMaterial.Value != null)
            {
                // 対象明細を再選択させる
                this.CtlDataGridOriginalItemList.SelectedValue = this.ViewModelObj.RpSelectedOriginalMaterial.Value;
                this.CtlDataGridOriginalItemList.ScrollIntoView(this.CtlDataGridOriginalItemList.SelectedValue);
            }
        }

        private void CtlDataGridItemList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // セルでの ダブルクリック かつ ドラッグ以外
            if ((e.MouseDevice.DirectlyOver is DataGridColumnHeader) ||
                (e.MouseDevice.DirectlyOver is Border) ||
                (e.MouseDevice.DirectlyOver is Thumb) ||
                (e.MouseDevice.DirectlyOver is RepeatButton))
            {
                return;
            }

            // スクロールバーをダブルクリックしたとき
            if (e.MouseDevice.DirectlyOver is ActiproSoftware.Windows.Controls.Primitives.ElementChrome &&
                (e.MouseDevice.DirectlyOver as ActiproSoftware.Windows.Controls.Primitives.ElementChrome).Parent != null)
            {
                return;
            }

            // Selects the material under the pointer, and focus follows from what the command
            // placed in RpEditMaterials.
            this.ViewModelObj.On_RcSelectMaterial();

            // フォーカス移動
            PriceTableConditionMaterialSelectionListItemViewModel item = this.ViewModelObj.RpEditMaterials.Value.FirstOrDefault();
            // On a double-click, focus moves only for an estimate unit price; otherwise it stays
            // on the list, unlike the Enter path, which goes to the next button.
            if (item != null && item.IsEstimateUnitPrice)
            {
                this.FocusUnitPrice();
            }
        }

        private void TabItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                // Handled is set before the bounds checks, so the arrow key never also moves the
                // cell or tab by default, even at the first or last tab.
                e.Handled = true;

                // 査定のデータグリッドで右キー押した場合は何もしないで抜ける
                if (this.CtlTab.SelectedIndex == 2)
                {
                    // Tab 2 is the last one, so Right does nothing there; Left at tab 0 works the
                    // same way. The index steps 0 to 1 to 2.
                    return;
                }

                this.CtlTab.SelectedIndex++;
                // Focuses the grid that belongs to the newly selected tab.
                this.FocusDataGrid();
            }
            else if (e.Key == Key.Left)
            {
                e.Handled = true;

                // 明細のデータグリッドで左キー押した場合は何もしないで抜ける
                if (this.CtlTab.SelectedIndex == 0)
                {
                    return;
                }

                this.CtlTab.SelectedIndex--;
                this.FocusDataGrid();
            }
        }

        private void CtlDataGridItemList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.ViewModelObj.On_RcSelectMaterial();
                // Marked handled so the DataGrid's own Enter handling does not also move the
                // current row down.
                e.Handled = true;

                // フォーカス移動
                PriceTableConditionMaterialSelectionListItemViewModel item = this.ViewModelObj.RpEditMaterials.Value.FirstOrDefault();
                if (item != null && item.IsEstimateUnitPrice)
                {
                    this.FocusUnitPrice();
                }
                else
                {
                    // Lets the selection render before the button takes focus; otherwise focus
                    // could move before the grid has repainted.
                    this.DoEvents();
                    this.CtlNextViewButton.Focus();
                }
            }
        }

        private void SelectItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Up returns to the current tab's list grid, and is handled so that SelectItem
                // does not move its own row.
                this.FocusDataGrid();
                e.Handled = true;
            }

            if (e.Key == Key.Enter)
            {
                if (this.SelectItem.Items.Count == 0)
                {
                    // With SelectItem empty, Enter is left unhandled and nothing changes.
                    return;
                }
                PriceTableConditionMaterialSelectionListItemViewModel item = this.ViewModelObj.RpEditMaterials.Value.FirstOrDefault();
                if (item != null && item.IsEstimateUnitPrice)
                {
                    // DisplayIndex 2 is the column FocusUnitPrice targets through Columns[2], as
                    // long as the columns have not been reordered. Enter on any other column is
                    // left to the grid.
                    if (this.SelectItem.CurrentCell.Column.DisplayIndex == 2)
                    {
                        DoubleEditBox myDoubleEditBox = FindDoubleEditBoxChild<DoubleEditBox>(this.SelectItem);
                        // Focus stays in the editor while its value is null, so a price must be
                        // entered before moving on. If no editor is found, focus moves on.
                        if (myDoubleEditBox == null || myDoubleEditBox.Value != null)
                        {
                            this.DoEvents();
                            this.CtlNextViewButton.Focus();
                            e.Handled = true;
                        }
                    }
                }
                else
                {
                    this.CtlNextViewButton.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Searches the visual tree depth-first in pre-order and returns the first descendant of
        /// type T, or null if there is none. Only generated visuals are searched, and with several
        /// rows it finds the first match in tree order.
        /// </summary>
        public static T FindDoubleEditBoxChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindDoubleEditBoxChild<T>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        // Forces window to process its message loop so that
        // it repaints itself while processing something else.
        // WPFが画面描写を重くしていて描写する前にDataGridのフォーカスを移動しちゃう現象の防止です
        private void DoEvents()
        {
            // Runs a nested frame that ends when a Background-priority callback executes.
            // Background is below Render and Loaded, so pending layout and rendering finish first.
            DispatcherFrame frame = new DispatcherFrame();
            // IsInProcessOfRendering stays true from here until the callback runs inside the
            // pushed frame.
            this.ViewModelObj.RpContent.Value.IsInProcessOfRendering = true;
            DispatcherOperationCallback exitFrameCallback = delegate (object obj)
            {
                ((DispatcherFrame)obj).Continue = false;
                this.ViewModelObj.RpContent.Value.IsInProcessOfRendering = false;
                return null;
            };
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);
            // Blocks here while still pumping messages, until the callback sets Continue to false.
            Dispatcher.PushFrame(frame);
        }

        #endregion

        #region "03_メソッド定義"
        public void FocusAny()
        {
            this.FocusDataGrid();
        }
        /// <summary>
        /// Maps the tab index to a grid (0 item list, 1 registration list, 2 original list).
        /// DoEvents runs first so that a grid on a tab that just switched is loaded.
        /// </summary>
        public void FocusDataGrid()
        {
            this.DoEvents();
            var i = this.CtlTab.SelectedIndex;
            DataGrid grid = null;

            if (i == 0)
            {
                grid = this.CtlDataGridItemList;
            }
            else if (i == 1)
            {
                grid = this.CtlDataGridRegistrationItemList;
            }
            else if (i == 2)
            {
                grid = this.CtlDataGridOriginalItemList;
            }

            // default(DataGridCellInfo) means no cell is selected, so the code falls back to the
            // first item in the first column.
            DataGridCellInfo cell = grid.SelectedCells.FirstOrDefault();
            grid.Focus();
            if (cell.Equals(default(DataGridCellInfo)))
            {
                cell = new DataGridCellInfo(grid.ItemsSource.OfType<object>().FirstOrDefault(), grid.Columns.FirstOrDefault());
                // On an empty list the fallback cell has a null item; it is not added to the
                // selection but still becomes CurrentCell.
                if (cell.Item != null)
                {
                    grid.SelectedCells.Add(cell);
                }
            }
            grid.CurrentCell = cell;
        }
        public void FocusUnitPrice()
        {
            // Expects SelectItem to have a first row and a third column; Items[0] or Columns[2]
            // throws if either is missing.
            var cell = new DataGridCellInfo(this.SelectItem.Items[0], this.SelectItem.Columns[2]);
            this.SelectItem.Focus();
            this.SelectItem.CurrentCell = cell;
            DoubleEditBox myDoubleEditBox = FindDoubleEditBoxChild<DoubleEditBox>(this.SelectItem);
            if (myDoubleEditBox != null)
            {
                // SelectAll runs only when the editor is not already focused, so a price being
                // typed is not reselected when focus is requested again.
                if (myDoubleEditBox.IsFocused == false)
                {
                    myDoubleEditBox.SelectAll();
                }
                myDoubleEditBox.Focus();
            }
        }
        #endregion
    }
}
