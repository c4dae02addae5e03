/*
 * Builds a cascading set of category list boxes from the view model's list-box collection and
 * routes mouse and keyboard navigation between the price category list, those list boxes and the
 * lower price grid. Each Add to the collection appends a list box and a one-pixel splitter to
 * gdHierarchyCategories, each Remove drops the last pair, and Reset clears the grid and the
 * selected path. Clicks, the Right key and selection changes all go through
 * ListBox_MouseLeftButtonUp, which trims SelectedItemList to the clicked level and asks the view
 * model to rebuild the lower levels. DoEvents is called wherever newly added list boxes must exist
 * before they get focus, and Dispose detaches the two subscriptions made in the constructor.
 */
using Privizo.Common;
using Privizo.Function.KisoTankaSentaku.CustomControl;
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.Function.KisoTankaSentaku.ViewModel;
using Privizo.Model.Location.Entities;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Privizo.Function.KisoTankaSentaku.View
{
    /// <summary>
    /// KisoTankaSentakuView.xaml の相互作用ロジック
    /// </summary>
    public partial class KisoTankaSentakuView : UserControl, IDisposable
    {
        #region Initialize

        /// <summary>
        /// constructor
        /// </summary>
        public KisoTankaSentakuView()
        {
            // Must run first, because the view model is created by the XAML DataContext and
            // DataContext is null before this call.
            this.InitializeComponent();
            this.ViewModel = DataContext as KisoTankaSentakuViewModel;
            // These two subscriptions drive the whole hierarchy grid and the breadcrumb/search
            // focus logic; Dispose removes exactly these two.
            this.ViewModel.RpHierarchyCategoryListBoxs.Value.CollectionChanged += RpHierarchyCategoryListBoxs_CollectionChanged;
            this.ViewModel.RpSearchManager.Value.RpViewType.PropertyChanged += RpViewType_PropertyChanged;
            // The result view is given the same search manager and category instances, so both
            // views work on shared state rather than copies of it.
            this.SearchResultView.SearchData = this.ViewModel.RpSearchManager.Value;
            this.SearchResultView.BasicUnitPriceCategories = this.ViewModel.RpBasicUnitPriceCategories.Value;
            // These handlers let Right and Shift+Tab move keyboard focus from the category list
            // into the hierarchy list boxes.
            this.lbBasicPriceCategories.KeyDown += this.LbBasicPriceCategories_KeyDown;
            this.lbBasicPriceCategories.GotFocus += this.LbBasicPriceCategories_GotFocus;
        }

        /// <summary>
        /// 材料選択開始
        /// </summary>
        public void StarMaterialSelect()
        {
            // Copies the current values at call time, so a later replacement of
            // RpMaterialTargetInfo.Value reaches the result view only when this is called again.
            this.SearchResultView.MaterialTargetInfo = this.ViewModel.RpMaterialTargetInfo.Value;
            this.SearchResultView.WindowClose = this.ViewModel.WindowClose;
        }
        #endregion

        #region Property

        internal KisoTankaSentakuViewModel ViewModel { get; }

        #endregion

        #region Event

        #region HierarchyCategories

        /// <summary>
        /// 階層categories collection changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">notify collection changed event args</param>
        private void RpHierarchyCategoryListBoxs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Layout rule kept by the cases below: children alternate list box, splitter, and the
            // grid has 2N+1 columns for N list boxes, the last being a filler column that every
            // insert goes in front of.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // The new list box's data is taken as the last element, so this relies on Add
                    // appending at the end; an empty collection leaves the grid unchanged.
                    var newItem = this.ViewModel.RpHierarchyCategoryListBoxs.Value.LastOrDefault();
                    if (newItem == null)
                    {
                        return;
                    }

                    // 列を用意する
                    if (this.gdHierarchyCategories.ColumnDefinitions.Count() == 0)
                    {
                        // Only the first Add after an empty grid creates the trailing filler
                        // column.
                        this.gdHierarchyCategories.ColumnDefinitions.Add(new ColumnDefinition());
                    }

                    // Example: with columns [star, 1px, filler] this inserts at index 2, giving
                    // [star, 1px, star, filler], and Count - 2 = 2 becomes the new list box's
                    // column.
                    this.gdHierarchyCategories.ColumnDefinitions.Insert(this.gdHierarchyCategories.ColumnDefinitions.Count() - 1, new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                    var bunruiListBox = new BunruiListBox { Items = newItem.Items, SelectedItem = newItem.InitialSelectedItem };
                    bunruiListBox.SetValue(Grid.ColumnProperty, this.gdHierarchyCategories.ColumnDefinitions.Count() - 2);
                    bunruiListBox.MouseLeftButtonUp += ListBox_MouseLeftButtonUp;
                    bunruiListBox.KeyDown += ListBox_KeyDown;
                    bunruiListBox.ListBoxControl.SelectionChanged += this.ListBoxControlSelectionChanged;
                    bunruiListBox.Focusable = true;


                    // The list box is added before its splitter, so list boxes sit at even child
                    // indexes and splitters at odd ones; the index arithmetic elsewhere depends on
                    // this.
                    this.gdHierarchyCategories.Children.Add(bunruiListBox);

                    // A fixed one-pixel column holds the splitter, placed at Count - 2 just like
                    // the list box.
                    this.gdHierarchyCategories.ColumnDefinitions.Insert(this.gdHierarchyCategories.ColumnDefinitions.Count() - 1, new ColumnDefinition() { Width = new GridLength(1) });

                    // リストボックスのグリッドスプリッタ
                    System.Windows.Controls.GridSplitter gridSplitter = new GridSplitter();
                    gridSplitter.SetValue(Grid.ColumnProperty, this.gdHierarchyCategories.ColumnDefinitions.Count() - 2);
                    gridSplitter.Focusable = false;
                    gridSplitter.Width = 1;
                    gridSplitter.VerticalAlignment = VerticalAlignment.Stretch;
                    gridSplitter.HorizontalAlignment = HorizontalAlignment.Left;
                    gridSplitter.Background = Brushes.DarkGray;
                    this.gdHierarchyCategories.Children.Add(gridSplitter);

                    // InitialSelectedItemが選択されている場合、一回OnSelectionChangeイベントを止めて(中ではGridのRemoveRange()が走ってエラーになるので)
                    // アイテムをセレクトし終わって、その後UIの更新みたいなのを待つためDOEvents
                    // 最後に選択アイテムへフォーカスしてからイベントを戻す
                    if (newItem.InitialSelectedItem != null)
                    {
                        // Count - 2 is the list box added above, because its splitter is the last
                        // child.
                        if (this.gdHierarchyCategories.Children[this.gdHierarchyCategories.Children.Count - 2] is BunruiListBox targetListBox)
                        {
                            targetListBox.ListBoxControl.SelectionChanged -= this.ListBoxControlSelectionChanged;
                            // Flushes pending layout so the item containers exist before the
                            // selected index is read and focused.
                            this.DoEvents();
                            int selectedIndex = targetListBox.GetSelectedIndex();
                            ((BunruiListBox)this.gdHierarchyCategories.Children[this.gdHierarchyCategories.Children.Count - 2]).SetFocusOnListItem(selectedIndex);
                            targetListBox.ListBoxControl.SelectionChanged += this.ListBoxControlSelectionChanged;
                        }
                    }

                    break;
                // Removes the last list box and splitter regardless of which item was removed, so
                // callers must only remove from the end. Example: 5 columns for two list boxes;
                // RemoveRange(2, 2) leaves [star, 1px, filler].
                case NotifyCollectionChangedAction.Remove:
                    //２つ消す
                    this.gdHierarchyCategories.Children.RemoveRange(this.gdHierarchyCategories.Children.Count - 2, 2);
                    this.gdHierarchyCategories.ColumnDefinitions.RemoveRange(this.gdHierarchyCategories.ColumnDefinitions.Count() - 3, 2);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // リストボックスをすべて消す
                    if (this.gdHierarchyCategories.Children.Count != 0)
                    {
                        // Clears the filler column too, so the next Add recreates it.
                        this.gdHierarchyCategories.Children.RemoveRange(0, this.gdHierarchyCategories.Children.Count);
                        this.gdHierarchyCategories.ColumnDefinitions.RemoveRange(0, this.gdHierarchyCategories.ColumnDefinitions.Count);
                    }

                    // Keeps the selected path in step with the now empty grid.
                    this.ViewModel.SelectedItemList.Clear();
                    break;
                default:
                    // Move and Replace are not handled and raise an exception.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// ListBox MouseLeftButtonUp
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">mouse button even args</param>
        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Also called with null event args from the key and selection handlers; only sender is
            // used.
            HierarchyCategoryItem selectItem = (sender as BunruiListBox).SelectedItem;
            if (selectItem == null)
            {
                return;
            }

            // 下位の階層に選択アイテムの子が表示済みか判定
            bool isReset = false;
            bool isHit = false;

            // Finds the sender among the list boxes, then checks whether any later list box
            // already shows children of the clicked item; if so, the view is already correct and
            // nothing is rebuilt.
            foreach (var child in this.gdHierarchyCategories.Children)
            {
                var bunruiListBox = child as BunruiListBox;

                if (bunruiListBox == null)
                {
                    continue;
                }

                if (!isHit && child == sender)
                {
                    isHit = true;
                    continue;
                }

                if (isHit)
                {
                    if (bunruiListBox.Items.Any(x => x.ParentNode == selectItem.Node))
                    {
                        isReset = true;
                        break;
                    }
                }
            }

            if (!isReset)
            {
                // Level is 1-based and level L sits at index L - 1. Example: path of 3, clicking a
                // level 2 item removes 2 entries from index 1, leaving level 1, and the new item
                // is appended as level 2.
                if (this.ViewModel.SelectedItemList.Count >= selectItem.Level)
                {
                    this.ViewModel.SelectedItemList.RemoveRange(selectItem.Level - 1, this.ViewModel.SelectedItemList.Count - selectItem.Level + 1);
                }

                this.ViewModel.SelectedItemList.Add((sender as BunruiListBox).SelectedItem);

                if (this.ViewModel.SelectedItemList.Count > 0)
                {
                    // Rebuilds the list boxes below the path; the list is never empty here after
                    // the Add.
                    this.ViewModel.SetHierarchyCategories();
                }
            }
        }

        /// <summary>
        /// ListBox KeyDown
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">key event args</param>
        private void ListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // 基礎単価区分へフォーカス
            void SetFocusOnLbBasicPriceCategories(int index)
            {
                // A null container (not generated yet) makes this do nothing; clearing
                // SelectedItem first forces a selection change even when the same item was
                // selected.
                if (this.lbBasicPriceCategories.ItemContainerGenerator.ContainerFromIndex(index) is ListBoxItem targetListBoxItem)
                {
                    targetListBoxItem.Focus();
                    this.lbBasicPriceCategories.SelectedItem = null;
                    this.lbBasicPriceCategories.SelectedItem = this.lbBasicPriceCategories.Items[index];
                }
            }

            // 対象のリストボックス
            BunruiListBox targetListBox = sender as BunruiListBox;

            // 右キー押下
            if (e.Key == Key.Right)
            {
                // 子を持つ場合は下位階層を表示してフォーカス
                if ((targetListBox.DataContext as BunruiListBoxViewModel).RpSelectedItem.Value.HasChild)
                {
                    // 選択アイテムをクリックした扱いで下位階層を作成し、描画を待つ
                    int senderIndex = this.gdHierarchyCategories.Children.IndexOf(targetListBox);
                    this.ListBox_MouseLeftButtonUp(sender, null);
                    // The click path adds the child list box through the collection when needed;
                    // after DoEvents the list box two children after the sender is the child level
                    // and its first item gets focus.
                    this.DoEvents();
                    ((BunruiListBox)this.gdHierarchyCategories.Children[senderIndex + 2]).SetFocusOnListItem(0);
                }
                else
                {
                    // With no children, focus moves to the next element in tab order and the key
                    // is consumed.
                    var element = e.OriginalSource as UIElement;
                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                    e.Handled = true;
                }
            }

            // 左キー押下
            if (e.Key == Key.Left)
            {
                // 該当リストボックス特定
                int i = 0;
                // i counts splitters too, so it is the child index of the sender: 0, 2, 4, and so
                // on.
                foreach (var child in this.gdHierarchyCategories.Children)
                {
                    if (child.Equals(sender))
                    {
                        break;
                    }

                    i++;
                }

                // 0レベルの場合は別処理
                if (i == 0)
                {
                    // 基礎単価区分の選択行にフォーカス
                    SetFocusOnLbBasicPriceCategories(this.lbBasicPriceCategories.SelectedIndex);
                    return;
                }

                // 2つ以上あるなら
                if (this.gdHierarchyCategories.Children.Count > 2)
                {
                    // 一階層上の見てるアイテム
                    var beforeTargetIndex = i - 2;
                    var beforeTargetBunruiListBox = (BunruiListBox)this.gdHierarchyCategories.Children[beforeTargetIndex];

                    // 選択しているアイテムを階層に合わせて除去
                    for (var j = this.ViewModel.SelectedItemList.Count - 1; j > beforeTargetBunruiListBox.SelectedItem.Level - 1; j--)
                    {
                        this.ViewModel.SelectedItemList.RemoveAt(j);
                    }

                    // 下位のリストボックスを除去
                    for (var j = this.ViewModel.RpHierarchyCategoryListBoxs.Value.Count - 1; j > beforeTargetBunruiListBox.SelectedItem.Level - 1; j--)
                    {
                        // Each removal raises a Remove notification, which drops the last list box
                        // and splitter pair from the grid.
                        this.ViewModel.RpHierarchyCategoryListBoxs.Value.RemoveAt(j);
                    }

                    // 一つ上のListBoxへフォーカス
                    var selectIndex = ((BunruiListBox)this.gdHierarchyCategories.Children[beforeTargetIndex]).GetSelectedIndex();

                    ((BunruiListBox)this.gdHierarchyCategories.Children[beforeTargetIndex]).SetFocusOnListItem(selectIndex);
                }
            }
        }

        /// <summary>
        /// ListBoxControl SelectionChange
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">selection changed event args</param>
        /// <remarks>
        /// バインドしてもダイアログで選択したときにListBoxのリフレッシュが反映されないので、クラス自体を使いまわして自分で消す→追加の制御を行っています。
        /// この通知はすべて呼ばれるが、ListBoxControlへ処理が反映されてしまうので親を辿ってBunruiListBoxのハンドリングを呼ぶ
        /// </remarks>
        private void ListBoxControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ListBoxControl.Parent→BunruiListBox.Parent→gdHierarchyCategoriesと辿る
            DependencyObject targetParentObject = ((System.Windows.Controls.Grid)((ListBox)sender).Parent).Parent;

            // 該当BunruiListBox特定
            int i = 0;
            bool hit = false;
            foreach (var child in this.gdHierarchyCategories.Children)
            {
                if (child.Equals(targetParentObject))
                {
                    hit = true;
                    break;
                }

                i++;
            }

            // 一致するのがあったら呼ぶ
            if (hit)
            {
                // Handles keyboard and programmatic selection the same way as a click, so lower
                // levels follow the selection.
                this.ListBox_MouseLeftButtonUp(this.gdHierarchyCategories.Children[i], null);
            }
        }

        /// <summary>
        /// 自由検索対象 KeyDown
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">key event args</param>
        private void LbBasicPriceCategories_KeyDown(object sender, KeyEventArgs e)
        {
            //右キーが押された時かつ、階層リストボックスが存在している場合
            if (e.Key == Key.Right && this.gdHierarchyCategories.Children.Count > 1)
            {
                ((BunruiListBox)this.gdHierarchyCategories.Children[0]).SetFocusOnListItem(0);
            }
        }

        /// <summary>
        /// 自由検索対象 GotFocus
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">mouse button even args</param>
        private void LbBasicPriceCategories_GotFocus(object sender, RoutedEventArgs e)
        {
            //Shift+Tabでフォーカスが来た時かつ、階層リストボックスが存在している場合
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Shift+Tab is detected from the keyboard state at the moment focus arrives, since
                // GotFocus carries no key information.
                if (Keyboard.IsKeyDown(Key.Tab) && this.gdHierarchyCategories.Children.Count > 1)
                {
                    var panelIndex = 0;
                    var newIndex = 0;
                    var i = 0;
                    foreach (var child in this.gdHierarchyCategories.Children)
                    {
                        if (child is BunruiListBox bunruiListBox)
                        {
                            if (bunruiListBox.SelectedItem != null)
                            {
                                // panelIndex is overwritten on each match, so the last list box
                                // with a selection wins; with none selected, focus goes to the
                                // first item of the first list box.
                                panelIndex = i;

                                var ii = 0;
                                foreach (HierarchyCategoryItem item in bunruiListBox.Items)
                                {
                                    if (item == bunruiListBox.SelectedItem)
                                    {
                                        newIndex = ii;
                                        break;
                                    }

                                    ii++;
                                }
                            }
                        }

                        i++;
                    }

                    ((BunruiListBox)this.gdHierarchyCategories.Children[panelIndex]).SetFocusOnListItem(newIndex);
                }
            }
        }

        #endregion

        #region BasicUnitPrices

        /// <summary>
        /// 基礎単価 MouseDoubleClick
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">mouse button even args</param>
        private void BasicUnitPrice_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Ignores double clicks on headers, borders and scroll bar parts, so only clicks on
            // rows act.
            if (e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.DataGridColumnHeader ||
               e.MouseDevice.DirectlyOver is System.Windows.Controls.Border ||
               e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.Thumb ||
               e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.RepeatButton)
            {
                return;
            }

            // 親を持つElementChrome上なら無視
            if (e.MouseDevice.DirectlyOver is ActiproSoftware.Windows.Controls.Primitives.ElementChrome && (e.MouseDevice.DirectlyOver as ActiproSoftware.Windows.Controls.Primitives.ElementChrome).Parent != null)
            {
                return;
            }

            // 状態によって処理を切り替える
            if (this.ViewModel.RpIsSelectDaikaMaterial.Value)
            {
                // 代価追加
                if (this.ViewModel.RcAddDaikaMaterialButton.CanExecute())
                {
                    this.ViewModel.RcAddDaikaMaterialButton.Execute();
                }
            }
            else
            {
                // 確定して画面閉じる
                if (this.ViewModel.RcEntryCommnd.CanExecute())
                {
                    this.ViewModel.RcEntryCommnd.Execute();
                }
            }
        }

        #endregion

        #region SearchResultView

        /// <summary>
        /// RpViewType PropertyChanged      
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">property changed event args</param>
        private void RpViewType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the new value is read; sender and e are ignored.
            switch (this.ViewModel.RpSearchManager.Value.RpViewType.Value)
            {
                case SearchManager.TypeView.KISOTANKA_SENTAKU:
                    // パンくずクリア
                    this.SearchResultView.CtlStcPnlBreadcrumbs.Children.Clear();

                    // 検索テキストへフォーカス
                    this.CtlSearchTextControl.TryFindChild<Grid>()?.Children.OfType<TextBox>().FirstOrDefault()?.Focus();
                    break;
                case SearchManager.TypeView.KISOTANKA_KENSAKUKEKKA:
                    // パンくず作成
                    this.SearchResultView.CreateBreadCrumbs();
                    break;
                default:
                    // Any view type other than these two raises an exception.
                    throw new Exception();
            }
        }

        #endregion

        #region Common

        /// <summary>
        /// do events<br></br>
        /// </summary>
        private void DoEvents()
        {
            // 溜まっている処理が終わるのを待つ
            // http://atmarkit.itmedia.co.jp/ait/articles/0608/29/news143.html
            DispatcherFrame f = new DispatcherFrame();
            // Ends the nested frame when run, so PushFrame returns.
            DispatcherOperationCallback dispatch = delegate (object obj)
            {
                (obj as DispatcherFrame).Continue = false;
                return null;
            };
            // Background priority runs after pending layout, render and input work, so everything
            // queued earlier finishes first.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, dispatch, f);
            // Runs a nested message loop until the callback above runs; handlers can run
            // re-entrantly during this call.
            Dispatcher.PushFrame(f);
        }

        #endregion

        #endregion

        #region Method

        #region Common

        /// <summary>
        /// 画面更新ボタン<br></br>
        /// </summary>
        public void RefreshCurrentHierarchy()
        {
            // In search results the search runs again; otherwise the hierarchy is rebuilt from the
            // selected path, and with an empty path nothing happens.
            if (this.ViewModel.RpSearchManager.Value.RpViewType.Value == Model.SearchManager.TypeView.KISOTANKA_KENSAKUKEKKA)
            {
                // 検索結果画面だったら
                this.SearchResultView.ViewModelObj.RcSearch.Execute();
            }
            else
            {
                // 選択項目あったら更新
                if (this.ViewModel.SelectedItemList.Count > 0)
                {
                    this.ViewModel.SetHierarchyCategories();
                }
            }
        }

        /// <summary>
        /// 取込開始起動時
        /// </summary>
        public void RefreshRootHierarchyCategories()
        {
            this.ViewModel.SetRootHierarchyCategories();
        }

        /// <summary>
        /// 位置情報 選択状態更新
        /// </summary>
        /// <param name="location">位置情報</param>
        public void RefreshSelectionByLocation(BasicUnitPriceLocationPathEntity location)
        {
            // A null location leaves the selection and focus unchanged.
            if (location == null)
            {
                return;
            }

            this.ViewModel.RefreshSelectionByLocation(location);

            // 下部データグリッドへフォーカス
            this.CtlLowerDataGrid.Focus();
        }

        /// <summary>
        /// 単価登録との連携に対する選択状態更新
        /// </summary>
        public void RefreshSelectionRegistrationBasicUnitPrice()
        {
            // 区分コードで対象を特定
            var targetItem = this.lbBasicPriceCategories.Items.Cast<BasicUnitPriceCategoryListItemViewModel>().ToArray()
                .Where(x => x.BasicUnitPriceCategoryCode == "CATRBUP")
                .FirstOrDefault();

            // If no category item has this code, nothing changes.
            if (targetItem == null)
            {
                return;
            }

            if (this.ViewModel.RpSearchManager.Value.RpViewType.Value == Model.SearchManager.TypeView.KISOTANKA_KENSAKUKEKKA)
            {
                // Leaves search mode first so the category hierarchy is shown instead of the
                // search results.
                this.ViewModel.RpSearchManager.Value.ExitSearch();
            }

            this.lbBasicPriceCategories.SelectedItem = targetItem;
            // Flushes pending work so list boxes added in response to the selection are in the
            // grid before Count - 2 is read.
            this.DoEvents();
            ((BunruiListBox)this.gdHierarchyCategories.Children[this.gdHierarchyCategories.Children.Count - 2]).SetFocusOnListItem(0);
            // Focus ends on the price grid; the list box focus only sets its current item first.
            this.CtlLowerDataGrid.Focus();
        }

        /// <summary>
        /// selection changed<br></br>
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">イベント引数</param>
        private void BasicUnitPrice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes every selected row as an array; an empty selection gives an empty array.
            this.ViewModelObj.RpSelectedBasicUnitPrices.Value = this.CtlLowerDataGrid.SelectedItems.OfType<BasicUnitPriceDataModel>().ToArray();
        }

        /// <summary>
        /// preview key down<br></br>
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">キーイベント引数</param>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter does the same as a double click; marking it handled keeps the DataGrid from
            // moving to the next row.
            if (e.Key == Key.Enter)
            {
                // 状態によって処理を切り替える
                if (this.ViewModel.RpIsSelectDaikaMaterial.Value)
                {
                    // 代価追加
                    if (this.ViewModel.RcAddDaikaMaterialButton.CanExecute())
                    {
                        this.ViewModel.RcAddDaikaMaterialButton.Execute();
                    }
                }
                else
                {
                    // 確定して画面閉じる
                    if (this.ViewModel.RcEntryCommnd.CanExecute())
                    {
                        this.ViewModel.RcEntryCommnd.Execute();
                    }
                }

                e.Handled = true;
            }

            // 左キーで前のセルへ移動
            if (e.Key == Key.Left)
            {
                // Sends a Shift+Tab keystroke through Windows Forms and waits until it is
                // processed; the Left key itself is not marked handled.
                System.Windows.Forms.SendKeys.SendWait("+{TAB}");
            }
        }

        #endregion

        /// <summary>
        /// Detaches the two subscriptions made in the constructor before disposing the view model
        /// and the result view.
        /// </summary>
        public void Dispose()
        {
            this.ViewModel.RpHierarchyCategoryListBoxs.Value.CollectionChanged -= this.RpHierarchyCategoryListBoxs_CollectionChanged;
            this.ViewModel.RpSearchManager.Value.RpViewType.PropertyChanged -= this.RpViewType_PropertyChanged;
            this.ViewModel.Dispose();           
            this.SearchResultView.Dispose();
        }

        #endregion
    }
}
