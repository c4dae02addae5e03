/*
 * Code-behind for the price table selection screen. It builds the controls the XAML cannot
 * describe from ViewModel state, and it wires keyboard navigation between them. When the
 * ViewModel's list of hierarchy levels grows or shrinks, the view adds or removes one
 * PriceTableHierarchyCategoryListBox and one one-pixel GridSplitter per level in
 * gdHierarchyCategories. Its Children therefore come in list-box/splitter pairs, and its columns
 * always end with one spare filler column. Clicks, selection changes and right-arrow presses in
 * those lists all end in ListBox_MouseLeftButtonUp, which asks the ViewModel for the next level
 * unless that level is already shown. Breadcrumb buttons are rebuilt from RpBreadcrumbs, and
 * filter changes, searches and detail navigation go to the ViewModel or to the
 * GoToPriceTableDetail callback.
 */
#region using

using ActiproSoftware.Windows.Controls.Primitives;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Function.Common.View;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.DaikaHyouSentaku.CustomControl.PriceTableHierarchyCategoryListBox;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Model.Location.Entities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

#endregion using

namespace Privizo.Function.DaikaHyouSentaku.View
{
    /// <summary>
    /// DaikaSentakuTableView.xaml の相互作用ロジック
    /// </summary>
    public partial class DaikaSentakuTableView : UserControl, IDaikaNavigationTargetView, IDisposable
    {
        #region Constractor

        /// <summary>
        /// Wires the view to the ViewModel it is given. Every subscription made here on ViewModel
        /// properties is undone in Dispose, so any new one must be removed there too.
        /// </summary>
        public DaikaSentakuTableView(DaikaSentakuTableViewModel daikaSentakuTableViewModel)
        {
            this.InitializeComponent();

            // DataContext must be assigned before the lines below, because ViewModelObj is read
            // from DataContext and would be null until then.
            this.DataContext = daikaSentakuTableViewModel;
            this.ViewModelObj.RpPriceTableHierarchyCategoryListBoxs.CollectionChanged += this.RpPriceTableHierarchyCategoryListBoxs_CollectionChanged;

            this.ViewModelObj.RpBreadcrumbs.PropertyChanged += this.RpBreadcrumbs_PropertyChanged;

            this.lbOrdererCategory.KeyDown += this.LbOrdererCategory_KeyDown;
            this.lbStandardCategory.KeyDown += this.LbStandardCategory_KeyDown;
            this.lbStandardCategory.GotFocus += this.LbStandardCategory_GotFocus;

            // The filter command only opens the dialog here; the filter is applied after the
            // dialog returns, in ShowFilterEditWindow.
            this.ViewModelObj.RcFilterView.Subscribe(this.ShowFilterEditWindow);
            this.ViewModelObj.RpIsFilterYardstick.PropertyChanged += this.FilterCheckBox_Checked;
            this.ViewModelObj.RpIsFilterMachineOperation.PropertyChanged += this.FilterCheckBox_Checked;
            this.ViewModelObj.RpIsFilterConstruction.PropertyChanged += this.FilterCheckBox_Checked;
        }

        #endregion Constractor

        /// <summary>
        /// ViewModel
        /// </summary>
        internal DaikaSentakuTableViewModel ViewModelObj => this.DataContext as DaikaSentakuTableViewModel;

        #region イベントハンドラ

        /// <summary>
        /// Any property change on the three filter flags re-applies the filter. It does not check
        /// which property changed, so a single toggle can trigger more than one refresh.
        /// </summary>
        private void FilterCheckBox_Checked(object sender, PropertyChangedEventArgs e)
        {
            this.ViewModelObj.ApplyFilterPriceTable();
        }

        /// <summary>
        /// フィルター設定ウィンドウの表示
        /// </summary>
        private void ShowFilterEditWindow()
        {
            // Collects the distinct units of the keyword-complement price tables for the current
            // standard, sorted in ascending order. These become the unit choices in the filter
            // dialog.
            IEnumerable<string> GetPriceTableUnits()
            {
                PriceTableStandardEntity target = ViewModelObj.GetCurrentPriceTableStandard();
                return CoreContext.Construction.PriceTableAccessor.GetKeywordComplementPriceTables(target)
                                                                                        .Select(x => x.Unit)
                                                                                        .Distinct()
                                                                                        .OrderBy(h => h)
                                                                                        .ToArray();
            }

            // Owned by the main window so the modal dialog stays in front of it and has no taskbar
            // entry of its own.
            var filterSelectView = new FilterSelectView() { ShowInTaskbar = false, Owner = App.PrivizoMainWindow };

            // ★直近設定
            filterSelectView.ViewModelObj.SetCopySetting(this.ViewModelObj.FilterSetting);

            // When the last settings carry no units yet, the dialog is filled with the current
            // units. They are copied back into FilterSetting at once, so the units are kept even
            // if the user cancels.
            if (filterSelectView.ViewModelObj.UnitItems.Value.Count() == 0)
            {
                filterSelectView.ViewModelObj.SetUnitNameList(GetPriceTableUnits());
                ViewModelObj.FilterSetting.SetCopySetting(filterSelectView.ViewModelObj);
            }

            // Only an OK result copies the edited settings back and re-filters. Cancel leaves
            // FilterSetting as it was, apart from the unit list filled in above.
            if (filterSelectView.ShowDialog() == true)
            {
                this.ViewModelObj.FilterSetting.SetCopySetting(filterSelectView.ViewModelObj);
                this.ViewModelObj.ApplyFilterPriceTable();
            }
        }

        /// <summary>階層化リストの変更通知</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RpPriceTableHierarchyCategoryListBoxs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // With no levels left, all list boxes, splitters and columns are removed, including
            // the filler column. The next addition then starts again from an empty grid.
            if (this.ViewModelObj.RpPriceTableHierarchyCategoryListBoxs.Count == 0)
            {
                this.gdHierarchyCategories.Children.Clear();
                this.gdHierarchyCategories.ColumnDefinitions.Clear();
                return;
            }

            // Each level owns two children and two columns, plus one trailing filler column. Only
            // one level is removed per notification. Example: 3 levels give 6 children and 7
            // columns; going to 2 levels removes children 4–5 and columns 4–5, keeping filler
            // column 6.
            if ((this.gdHierarchyCategories.Children.Count > this.ViewModelObj.RpPriceTableHierarchyCategoryListBoxs.Count * 2))
            {
                this.gdHierarchyCategories.Children.RemoveRange(this.gdHierarchyCategories.Children.Count - 2, 2);
                this.gdHierarchyCategories.ColumnDefinitions.RemoveRange(this.gdHierarchyCategories.ColumnDefinitions.Count() - 3, 2);
            }

            // Only one level is added per notification, and it is built from the last entry of the
            // ViewModel collection, so entries are expected to be appended one at a time.
            if ((this.gdHierarchyCategories.Children.Count < this.ViewModelObj.RpPriceTableHierarchyCategoryListBoxs.Count * 2))
            {
                var targetHierarchyCategoryListBoxs = this.ViewModelObj.RpPriceTableHierarchyCategoryListBoxs.LastOrDefault();
                if (targetHierarchyCategoryListBoxs == null)
                {
                    return;
                }

                // The first column created serves as the trailing filler. Each new list box column
                // and splitter column is inserted just before it.
                if (this.gdHierarchyCategories.ColumnDefinitions.Count() == 0)
                {
                    this.gdHierarchyCategories.ColumnDefinitions.Add(new ColumnDefinition());
                }

                // After this insert the new star column is at index Count-2. Example: the first
                // level turns [filler] into [star, filler], so the list box goes into column 0.
                this.gdHierarchyCategories.ColumnDefinitions.Insert(this.gdHierarchyCategories.ColumnDefinitions.Count() - 1, new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                PriceTableHierarchyCategoryListBox phclb = new PriceTableHierarchyCategoryListBox()
                {
                    Items = targetHierarchyCategoryListBoxs.Items,
                    SelectedItem = targetHierarchyCategoryListBoxs.InitialSelectedItem
                };
                // The Grid.Column is set explicitly because the list box has no place in the XAML.
                phclb.SetValue(Grid.ColumnProperty, this.gdHierarchyCategories.ColumnDefinitions.Count() - 2);
                phclb.MouseLeftButtonUp += this.ListBox_MouseLeftButtonUp;
                phclb.KeyDown += this.GdHierarchyCategories_KeyDown;

                // Keyboard or programmatic selection changes on the inner ListBox are routed to
                // ListBoxControlSelectionChanged. That lets them open the next level just as a
                // mouse click does.
                phclb.ListBoxControl.SelectionChanged += this.ListBoxControlSelectionChanged;
                this.gdHierarchyCategories.Children.Add(phclb);

                // A 1-pixel column for the splitter, placed right after the list box column.
                // Example: the first level becomes [star, 1px, filler], and the splitter goes into
                // column 1.
                this.gdHierarchyCategories.ColumnDefinitions.Insert(this.gdHierarchyCategories.ColumnDefinitions.Count() - 1, new ColumnDefinition() { Width = new GridLength(1) });


                GridSplitter gs = new GridSplitter();
                gs.SetValue(Grid.ColumnProperty, this.gdHierarchyCategories.ColumnDefinitions.Count() - 2);
                // The splitter is not focusable, so Tab and arrow-key focus moves skip it and land
                // only on list boxes.
                gs.Focusable = false;
                gs.Width = 1;
                gs.VerticalAlignment = VerticalAlignment.Stretch;
                gs.HorizontalAlignment = HorizontalAlignment.Right;
                gs.Background = Brushes.DarkGray;
                this.gdHierarchyCategories.Children.Add(gs);

                // When the new level comes with a preselected item, the selection handler is
                // detached while focus is set. Focusing that item would otherwise raise
                // SelectionChanged and request the next level again.
                if (targetHierarchyCategoryListBoxs.InitialSelectedItem != null)
                {
                    // Children[Count-2] is the list box just added, because its splitter is now
                    // the last child.
                    var targetListBox = this.gdHierarchyCategories.Children[this.gdHierarchyCategories.Children.Count - 2] as PriceTableHierarchyCategoryListBox;
                    if (targetListBox != null)
                    {
                        targetListBox.ListBoxControl.SelectionChanged -= this.ListBoxControlSelectionChanged;
                        // Lets the new list box lay out and create its item containers before the
                        // selected index is read and focused.
                        this.DoEvents();
                        var index = targetListBox.GetSelectedIndex();
                        (this.gdHierarchyCategories.Children[this.gdHierarchyCategories.Children.Count - 2] as PriceTableHierarchyCategoryListBox).SetFocusOnListItem(index);
                        targetListBox.ListBoxControl.SelectionChanged += this.ListBoxControlSelectionChanged;
                    }
                }
            }
        }

        /// <summary>
        /// 独自リスト選択イベントハンドラ
        /// </summary>
        /// <param name="sender">任意</param>
        /// <param name="e">任意</param>
        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Also called directly with a null e from the keyboard and selection handlers, so e
            // must not be used here.
            var selectedItem = (sender as PriceTableHierarchyCategoryListBox).SelectedItem;
            if (selectedItem != null)
            {
                // 設定しているIndexの次の連結度のリストをクリアするためのフラグ
                var flg = false;

                // Walks the list boxes from left to right. Once it has passed the sender, it looks
                // for any later list box whose items have the selected node as parent. A match
                // means that child level is already shown, so the ViewModel is not asked again.
                // Any stops at the first match, and flg carries state between the lambda calls.
                bool CheakItem()
                    => this.gdHierarchyCategories.Children.Cast<object>()
                                    .Select(x => x as PriceTableHierarchyCategoryListBox)
                                    .Where(x => x != null).Any(x =>
                                    {
                                        if (!flg && x == sender) flg = true;
                                        else if (flg && x.Items.Any(item => item.ParentNode == selectedItem.Node)) return true;
                                        return false;
                                    });

                if (CheakItem() == false) ViewModelObj.SetHierarchyCategories(selectedItem);
            }
        }

        /// <summary>検索テキストボックスのフォーカス取得時に文字列を全選択する</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SerachTextBoxControl_GotFocus(object sender, System.EventArgs e)
        {
            // Takes the first TextBox directly inside the Grid of the search content. SelectAll is
            // queued on the dispatcher, so it runs after the focus change in progress has been
            // handled.
            var searchTextBox = Privizo.Common.UIHelpers.TryFindChild<Grid>(this.CtlSearchTextControl).Children.OfType<TextBox>().FirstOrDefault();
            if (searchTextBox != null)
            {
                await searchTextBox.Dispatcher.BeginInvoke((Action)searchTextBox.SelectAll);
            }
        }

        /// <summary>
        /// Double-clicks that land on column headers, borders, scrollbar thumbs, repeat buttons,
        /// toggle buttons or a parented ElementChrome are ignored. Only a double-click on a row
        /// opens the details of the first selected hierarchy-mode table.
        /// </summary>
        private void CtlLowerDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ヘッダーをダブルクリックするとソートが行われます
            if (e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.DataGridColumnHeader
                || e.MouseDevice.DirectlyOver is Border
                || e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.Thumb
                || e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.RepeatButton
                || e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.ToggleButton
                )
            { return; }

            if (e.MouseDevice.DirectlyOver is ElementChrome elementChrome && elementChrome.Parent != null)
            { return; }

            // 表の行の上でマウスダウンしていれば処理実行。そうでなければ（余白部分でマウスダウン）すれば何もしない
            if (sender is DataGrid && this.ViewModelObj.DaikaSentakuVM.RpListSelectedPriceTables.Value?.Any() == true)
            {
                GoToPriceTableDetail.Invoke(this.ViewModelObj.DaikaSentakuVM.RpListSelectedPriceTables.Value.First());
            }
        }

        /// <summary>
        /// Works like the hierarchy grid handler, except that toggle buttons are not excluded. It
        /// opens the first table selected in the search results.
        /// </summary>
        private void CtlLowerResultDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // ヘッダーをダブルクリックするとソートが行われます
            if (e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.DataGridColumnHeader
                || e.MouseDevice.DirectlyOver is Border
                || e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.Thumb
                || e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.RepeatButton
                )
            { return; }

            if (e.MouseDevice.DirectlyOver is ElementChrome elementChrome && elementChrome.Parent != null)
            { return; }

            // 表の行の上でマウスダウンしていれば処理実行。そうでなければ（余白部分でマウスダウン）すれば何もしない
            if (sender is DataGrid && this.ViewModelObj.DaikaSentakuVM.RpSearchSelectedPriceTables.Value?.Any() == true)
            {
                GoToPriceTableDetail.Invoke(this.ViewModelObj.DaikaSentakuVM.RpSearchSelectedPriceTables.Value.First());
            }
        }

        /// <summary>
        /// Assigned by the hosting code. Both double-click handlers pass it only the first selected
        /// row, even when several rows are selected.
        /// </summary>
        public Action<PriceTableListItemViewModel> GoToPriceTableDetail { get; set; }

        #region キー入力時イベント

        /// <summary>
        /// VMに対応したキー入力時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LbOrdererCategory_KeyDown(object sender, KeyEventArgs e)
        {
            // Right arrow moves from the orderer list to the standard list and selects its first
            // item. That item then drives the standard selection.
            if (e.Key == Key.Right)
            {
                this.lbStandardCategory.Focus();
                this.SetFocusOnListBoxItem(this.lbStandardCategory, 0);
            }
        }

        /// <summary>
        /// Right arrow goes into the first hierarchy list box, which is always Children[0]. If no
        /// levels are shown, focus moves to the next control. The key is marked handled so the
        /// ListBox does not also act on it.
        /// </summary>
        private void LbStandardCategory_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                if (gdHierarchyCategories.Children.Count != 0)
                {
                    (this.gdHierarchyCategories.Children[0] as PriceTableHierarchyCategoryListBox)?.SetFocusOnListItem(0);
                }
                else
                {
                    (e.OriginalSource as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }

            // Left arrow returns to the orderer list and refocuses its current selection rather
            // than its first item.
            if (e.Key == Key.Left)
            {
                this.lbOrdererCategory.Focus();

                var index = this.lbOrdererCategory.SelectedIndex;
                SetFocusOnListBoxItem(this.lbOrdererCategory, index);
            }
        }

        /// <summary>
        /// When the standard list gets focus through Shift+Tab and at least one level is shown,
        /// focus is sent on to the selected item of the rightmost list box that has a selection.
        /// Example: with [lb0, sp0, lb1, sp1] and the third item of lb1 selected, focus goes to
        /// Children[2], item 2. If no list box has a selection, item 0 of Children[0] is focused.
        /// </summary>
        private void LbStandardCategory_GotFocus(object sender, RoutedEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (Keyboard.IsKeyDown(Key.Tab) && gdHierarchyCategories.Children.Count > 1)
                {
                    int i = 0, SelectedIndex = 0, SelectedTemp = 0;

                    // i counts every child, splitters included, so SelectedIndex is always a child
                    // index that can be used with Children directly.
                    foreach (object ctl in gdHierarchyCategories.Children)
                    {
                        PriceTableHierarchyCategoryListBox PTN = ctl as PriceTableHierarchyCategoryListBox;
                        if (PTN != null && PTN.SelectedItem != null)
                        {
                            SelectedIndex = i;

                            var itemIndex = 0;
                            foreach (PriceTableHierarchyCategoryListItemViewModel listItem in PTN.Items)
                            {
                                if (listItem == PTN.SelectedItem)
                                {
                                    SelectedTemp = itemIndex;
                                    break;
                                }
                                itemIndex++;
                            }
                        }
                        i++;
                    }
                    (this.gdHierarchyCategories.Children[SelectedIndex] as PriceTableHierarchyCategoryListBox)?.SetFocusOnListItem(SelectedTemp);
                }
            }
        }

        /// <summary>
        /// VMに対応したキー入力時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GdHierarchyCategories_KeyDown(object sender, KeyEventArgs e)
        {
            // ローカル関数
            void SetFocusOnLbBasicPriceCategories(int index)
            {
                if (this.lbStandardCategory.ItemContainerGenerator.ContainerFromIndex(index) is ListBoxItem item)
                {
                    item.Focus();
                    lbStandardCategory.SelectedItem = null;
                    lbStandardCategory.SelectedItem = lbStandardCategory.Items[index];
                }
            }

            var obj = (sender as PriceTableHierarchyCategoryListBox);

            // Right arrow on an item that has children opens the next level as a click would. It
            // then pumps the dispatcher so the new list box exists and is laid out before its
            // first item gets focus. An item without children passes focus to the next control
            // instead.
            if (e.Key == Key.Right)
            {
                if (((CustomControl.PriceTableHierarchyCategoryListBox.PriceTableHierarchyCategoryListBoxViewModel)obj.DataContext).RpSelectedItem.Value.HasChild)
                {
                    this.ListBox_MouseLeftButtonUp(sender, null);
                    this.DoEvents();
                    (this.gdHierarchyCategories.Children[this.gdHierarchyCategories.Children.Count - 2] as PriceTableHierarchyCategoryListBox)?.SetFocusOnListItem(0);
                }
                else
                {
                    // e.Handledはフォーカス移動を処理しないようにする
                    (e.OriginalSource as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    e.Handled = true;
                }
            }

            // Left arrow first finds the sender's child index. List boxes sit at even indices and
            // their splitters at the odd index that follows.
            if (e.Key == Key.Left)
            {
                var i = 0;
                foreach (object ctl in gdHierarchyCategories.Children)
                {
                    if (ctl.Equals(sender)) break;
                    i++;
                }

                // Leaving a deeper level removes the sender, its splitter and everything to the
                // right, and keeps columns 0..i so one filler column remains. Example: children
                // [lb0, sp0, lb1, sp1, lb2, sp2] with Left on lb1 (i = 2) leaves [lb0, sp0] and
                // columns 0–2, then focuses lb0's selected item. Only the view is trimmed here;
                // the ViewModel collection is not changed in this method.
                if (i != 0)
                {
                    if (gdHierarchyCategories.Children.Count > 2)
                    {
                        var foc = i - 2;

                        for (var n = gdHierarchyCategories.Children.Count - 1; n > (i - 1); n--)
                        {
                            gdHierarchyCategories.Children.RemoveAt(n);
                        }

                        for (var n = gdHierarchyCategories.ColumnDefinitions.Count - 1; n > i; n--)
                        {
                            gdHierarchyCategories.ColumnDefinitions.RemoveAt(n);
                        }

                        var k = (this.gdHierarchyCategories.Children[foc] as PriceTableHierarchyCategoryListBox).GetSelectedIndex();
                        (this.gdHierarchyCategories.Children[foc] as PriceTableHierarchyCategoryListBox).SetFocusOnListItem(k);
                    }
                }
                else
                {
                    // Left arrow on the first level returns focus to the standard list at its
                    // current selection.
                    var SelectedIndex = this.lbStandardCategory.SelectedIndex;
                    SetFocusOnLbBasicPriceCategories(SelectedIndex);
                }
            }
        }

        #endregion キー入力時イベント

        #endregion イベントハンドラ

        #region メソッド

        /// <summary>
        /// 列が選択された時の挙動。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sender is the inner ListBox. Its parent is a Grid whose parent is the
            // PriceTableHierarchyCategoryListBox, so this depends on that control's internal
            // layout.
            DependencyObject control = ((System.Windows.Controls.Grid)(((System.Windows.Controls.ListBox)sender).Parent)).Parent;

            int i = 0;
            bool bl = false;
            foreach (object ctl in gdHierarchyCategories.Children)
            {
                if (ctl.Equals(control))
                {
                    bl = true;
                    break;
                }
                i++;
            }

            // Only list boxes still present in the grid are forwarded. Events from a list box that
            // was removed are ignored.
            if (bl)
            {
                this.ListBox_MouseLeftButtonUp((PriceTableHierarchyCategoryListBox)(gdHierarchyCategories.Children[i]), null);
            }
        }

        /// <summary>
        /// キー入力によるアイテムのフォーカスを操作する
        /// </summary>
        /// <param name="listBox">操作対象のリストボックス</param>
        /// <param name="index">フォーカスを当てる対象のインデックス</param>
        private void SetFocusOnListBoxItem(ListBox listBox, int index)
        {
            // Does nothing when no container exists for the index, for example when the index is
            // -1 or the item has not been generated. Setting SelectedItem to null first makes
            // re-selecting the same item still raise a change.
            if (listBox.ItemContainerGenerator.ContainerFromIndex(index) is ListBoxItem item)
            {
                item.Focus();
                listBox.SelectedItem = null;
                listBox.SelectedItem = listBox.Items[index];
            }
        }

        /// <summary>
        /// イベントの購読解除とViewModelの破棄
        /// </summary>
        public virtual void Dispose()
        {
            // Must run while DataContext still holds the ViewModel, because ViewModelObj is read
            // from it. The ViewModel is disposed only after its events are detached.
            this.ViewModelObj.RpPriceTableHierarchyCategoryListBoxs.CollectionChanged -= this.RpPriceTableHierarchyCategoryListBoxs_CollectionChanged;
            this.ViewModelObj.RpBreadcrumbs.PropertyChanged -= this.RpBreadcrumbs_PropertyChanged;

            this.ViewModelObj.RpIsFilterYardstick.PropertyChanged -= this.FilterCheckBox_Checked;
            this.ViewModelObj.RpIsFilterMachineOperation.PropertyChanged -= this.FilterCheckBox_Checked;
            this.ViewModelObj.RpIsFilterConstruction.PropertyChanged -= this.FilterCheckBox_Checked;

            this.ViewModelObj?.Dispose();
        }

        #endregion メソッド

        #region Breadcrumbs

        /// <summary>
        /// パンくずリストイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RpBreadcrumbs_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on RpBreadcrumbs rebuilds the whole strip rather than updating
            // it step by step.
            this.CreateBreadCrumbs();
        }

        /// <summary>
        /// パンくずリストの作成
        /// </summary>
        public void CreateBreadCrumbs()
        {
            // The strip always starts with the "全て" button, tagged -1, which stands for the top
            // level. With a null breadcrumb list only that button is shown, and no background is
            // set.
            this.CtlStcPnlBreadcrumbs.Children.Clear();

            // 「全て」のリンクを生成
            this.CtlStcPnlBreadcrumbs.Children.Add(this.CreateBreadCrumbsButton("全て", -1));

            // 初期化のため処理なし
            if (this.ViewModelObj.RpBreadcrumbs.Value == null) return;

            // パンくずリストの追加
            foreach (var item in this.ViewModelObj.RpBreadcrumbs.Value)
            {
                this.CtlStcPnlBreadcrumbs.Children.Add(new System.Windows.Controls.TextBlock() { Text = ">", Margin = new Thickness(5, 5, 5, 0) });
                this.CtlStcPnlBreadcrumbs.Children.Add(this.CreateBreadCrumbsButton(item.Name, item.Id));
            }

            // 表示データの遷移に合わせて、パンくずリストの背景画像を変更
            var brindex = this.ViewModelObj.RpBreadcrumbs.Value.Count() == 0 ? -1 : this.ViewModelObj.RpBreadcrumbs.Value.Last().Id;
            this.SetBreadCrumbsBackground(brindex);
        }

        /// <summary>
        /// パンくずリストを作成
        /// </summary>
        /// <param name="content">リンクに対する文字列</param>
        /// <param name="nodeId">コンテントに紐付くノードのId</param>
        /// <returns>パンくずリスト</returns>
        private Button CreateBreadCrumbsButton(string content, int nodeId)
        {
            //パンくずリストの処理を造る
            var breadCrumbsButton = new System.Windows.Controls.Button();
            breadCrumbsButton.Content = content;
            breadCrumbsButton.VerticalAlignment = VerticalAlignment.Center;
            breadCrumbsButton.Height = 20;

            // パンくずリストに紐付いたIdを記録する
            breadCrumbsButton.Tag = nodeId;
            breadCrumbsButton.Click += this.ClickEventHandler;
            return breadCrumbsButton;
        }

        /// <summary>
        /// パンくずリストの背景を設定する
        /// </summary>
        /// <param name="breadcrumbid">選択中のid</param>
        private void SetBreadCrumbsBackground(int breadcrumbid)
        {
            // Only Buttons carry ids; the ">" TextBlock separators are skipped.
            foreach (var item in this.CtlStcPnlBreadcrumbs.Children)
            {
                if (item is Button)
                {
                    // パンくずリストに埋めたIdが今表示しているIdと等しければ背景色を変更しておく
                    (item as Button).Background = ((int)(item as Button).Tag) == breadcrumbid ? Brushes.Snow : Brushes.LightGray;
                }
            }
        }

        /// <summary>
        /// 領価表の表示要素を変更する
        /// </summary>
        /// <param name="sender">任意</param>
        /// <param name="e">任意</param>
        private void ClickEventHandler(object sender, RoutedEventArgs e)
        {
            // Setting the selected breadcrumb id is what makes the ViewModel change the displayed
            // level. The highlight is updated right away instead of waiting for a rebuild.
            this.ViewModelObj.RpSelectedBreadcrumbId.Value = (int)(sender as Button).Tag;

            SetBreadCrumbsBackground(this.ViewModelObj.RpSelectedBreadcrumbId.Value);
        }

        #endregion Breadcrumbs

        /// <summary>
        ///操作を画面描画に反映する
        /// </summary>
        private void DoEvents()
        {
            // Runs a nested dispatcher loop until a Background-priority callback runs. Layout and
            // render work at higher priority is processed first, so new controls are ready when
            // this returns. Other queued input can also run during the nested loop.
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperationCallback callback = new DispatcherOperationCallback(
                delegate (object obj)
                {
                    ((DispatcherFrame)obj).Continue = false;
                    return null;
                });
            Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background,
                callback,
                frame);
            Dispatcher.PushFrame(frame);
        }

        #region 画面ナビゲートメソッド

        /// <summary>
        /// The ViewModel reselects by location first. If that leaves no table selected in the list,
        /// SelectedIndex is reset to -1 so no row stays current.
        /// </summary>
        internal void RefreshSelectionByLocation(PriceTableLocationPathEntity location)
        {
            this.ViewModelObj.RefreshSelectionByLocation(location);

            // 日仮公表選択画面の階層化リストの最初の項目が選択されていなかった時
            if (CtlLowerDataGrid.SelectedValue == null)
            {
                CtlLowerDataGrid.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// 現在の検索の種類に合わせて、画面の表示を更新するメソッド
        /// </summary>
        public void RefreshCurrentHierarchy()
        {
            // 検索画面を表示している場合
            if (this.ViewModelObj.DaikaSentakuVM.RpIsShowSearchView.Value == true)
            {
                // 検索
                this.ViewModelObj.RcSearch.Execute();
            }
            else if (this.ViewModelObj.DaikaSentakuVM.RpSelectedPriceTableStandardCategory.Value?.HasChild == false)
            {
                this.ViewModelObj.SetRootHierarchyCategories();
            }
        }

        /// <summary>
        /// 日仮公表選択画面の適切なコントロールにフォーカスを設定します
        /// </summary>
        public void FocusAny()
        {
            // 日新価入力：階層メニュー
            if (this.ViewModelObj.DaikaSentakuVM.RpIsShowSearchView.Value == false)
            {
                if (CtlLowerDataGrid.Items != null && CtlLowerDataGrid.Items.Count > 0)
                {
                    CtlLowerDataGrid.Focus();
                    return;
                }
                else
                {
                    lbOrdererCategory.Focus();
                    return;
                }
            }

            //検索
            CtlLowerResultDataGrid.Focus();
        }

        #endregion 画面ナビゲートメソッド

        #region CtlLowerDataGrid操作イベント


        /// <summary>
        /// DatagridのEnter,左キー操作対応イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enterを押したとき
            if (e.Key == Key.Enter)
            {
                this.ViewModelObj.DataGridEnterDown();
                e.Handled = true;
            }

            // 左キーを押したとき
            if (e.Key == Key.Left)
            {
                // Shift+Tabを送信して前のコントロールにフォーカスを移します。
                System.Windows.Forms.SendKeys.SendWait("+{TAB}");
            }
        }
        /// <summary>
        /// Enter in the search box runs the search. Down moves into the results, making the first
        /// cell of the first row current. The result grid must have at least one column for this to
        /// work.
        /// </summary>
        private void CtlSearchTextControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enterを押したとき
            if (e.Key == Key.Enter)
            {
                this.ViewModelObj.RcSearch.Execute();
                return;
            }

            if (e.Key == Key.Down)
            {
                if (CtlLowerResultDataGrid.Items.Count > 0)
                {
                    var cell = new DataGridCellInfo(this.CtlLowerResultDataGrid.Items[0], this.CtlLowerResultDataGrid.Columns[0]);
                    // Focus is set before CurrentCell so the cell cursor appears in a focused
                    // grid.
                    this.CtlLowerResultDataGrid.Focus();
                    this.CtlLowerResultDataGrid.CurrentCell = cell;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// DatagridのEnter,上キー操作対応イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtlLowerResultDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.ViewModelObj.DataGridEnterDown();
                e.Handled = true;
                return;
            }

            // Up arrow on the first result row returns focus to the search box. Up on any other
            // row keeps the grid's normal movement.
            if (e.Key == Key.Up)
            {
                if (this.CtlLowerResultDataGrid.SelectedIndex == 0)
                {
                    SetFocusOnTextBox(this.CtlSearchTextControl);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 対象更新時に呼ばれるメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CtlLowerResultDataGrid_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            SetFocusOnTextBox(CtlSearchTextControl);
        }


        /// <summary>
        /// 引数に渡したコントロール内のテキストボックスにフォーカスを設定する
        /// </summary>
        /// <param name="contentControl"></param>
        private void SetFocusOnTextBox(ContentControl contentControl)
        {
            var firstSearchTextBox = FindVisualChild<TextBox>(contentControl);
            if (firstSearchTextBox != null)
            {
                System.Windows.Input.Keyboard.ClearFocus();
                Keyboard.Focus(firstSearchTextBox);
                firstSearchTextBox.Focus();
            };
        }

        /// <summary>
        /// 一覧で選択された単価表をViewModelに格納する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DaikaHyou_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 選択したデータを格納
            ViewModelObj.DaikaSentakuVM.RpListSelectedPriceTables.Value = CtlLowerDataGrid.SelectedItems.OfType<PriceTableListItemViewModel>();
        }

        /// <summary>
        /// 検索結果で選択された単価表をViewModelに格納する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DaikaHyouSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 選択したデータを格納
            ViewModelObj.DaikaSentakuVM.RpSearchSelectedPriceTables.Value = CtlLowerResultDataGrid.SelectedItems.OfType<PriceTableListItemViewModel>();
        }

        #endregion CtlLowerDataGrid操作イベント

        /// <summary>
        /// ビジュアルツリーから指定した型の最初の子要素を探す
        /// </summary>
        /// <typeparam name="T">探す要素の型</typeparam>
        /// <param name="obj">探索の起点</param>
        /// <returns>見つかった要素。見つからなければ null</returns>
        internal static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            // Depth-first pre-order search: each direct child is tested before its own subtree is
            // searched, so the first match in tree order is returned.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }

                T found = FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            // Reached when no match is found. T is a DependencyObject, so this is null.
            return default(T);
        }
    }
}
