/*
 * Shows nested lists of sub-conditions as a row of list boxes with splitters, kept in step with
 * the view model's RpItemsList, and moves keyboard and mouse focus between the top-level list,
 * those lists and the next screen. The view model is built in XAML; the constructor wires it up,
 * and every change to RpContent redraws the breadcrumbs and the editor area for the current
 * condition. Navigation handlers call the view model, then run DoEvents so new list boxes exist
 * before focus moves. While DoEvents runs, IsInProcessOfRendering is set and key presses are
 * swallowed. Dispose undoes the subscriptions made in the constructor.
 */
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku;
using Privizo.Function.DaikaHyouSentaku.CustomControl;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.View;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Utilities;
using Privizo.Types;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Function.DaikaHyouSentaku.View
{
    /// <summary>
    /// ダイカ表送区分値セットパー動的条件
    /// </summary>
    public partial class DaikaSekopaJyoukenView : UserControl, IDaikaNavigationTargetView, IDisposable
    {
        /// <summary>
        /// Set when an Enter/Right move to the next visible top-level condition ends on a different
        /// selected index. The next Enter/Right on a Reference item then skips the double-click
        /// action and clears the flag.
        /// </summary>
        private bool recommendSkipped = false;

        /// <summary>
        /// Binds the screen's ScreenLayerManager from outside; the change callback forwards it into
        /// the view model.
        /// </summary>
        public static readonly DependencyProperty MeisaiDataProperty = DependencyProperty.Register(
            "MeisaiData", typeof(ScreenLayerManager), typeof(DaikaSekopaJyoukenView), new PropertyMetadata(null, MeisaiDataPropertyChanged));
        public ScreenLayerManager MeisaiData
        {
            get => (ScreenLayerManager)GetValue(MeisaiDataProperty);
            set => SetValue(MeisaiDataProperty, value);
        }

        /// <summary>
        /// Copies the new manager into RpContent, which raises RpContent_PropertyChanged and
        /// redraws breadcrumbs and the editor. It relies on the DataContext being the view model
        /// declared in XAML.
        /// </summary>
        private static void MeisaiDataPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e)
        {
            var conditionWindow = dpObj as DaikaSekopaJyoukenView;
            var viewModel = conditionWindow.DataContext as DaikaSekopaJyoukenViewModel;
            viewModel.RpContent.Value = e.NewValue as ScreenLayerManager;
        }

        public DaikaSekopaJyoukenView()
        {
            this.InitializeComponent();

            // Popup
            string guid1 = System.Guid.NewGuid().ToString();
            string guid2 = System.Guid.NewGuid().ToString();
            // A new GUID per group and per instance keeps the two radio pairs apart, and keeps
            // them apart from other instances of this view.
            rdoLearning.GroupName = guid1;
            rdoClear.GroupName = guid1;
            rdoUseRecommend.GroupName = guid2;
            rdoNotUseRecommend.GroupName = guid2;

            // Setting
            ViewModelObj.SelectLevel0Action = new Action(SelectLevel0);
            // These subscriptions are removed in Dispose, so each view must be disposed to detach
            // from its view model.
            ViewModelObj.RpItemsList.Value.CollectionChanged += this.Value_CollectionChanged;
            ViewModelObj.RpContent.PropertyChanged += RpContent_PropertyChanged;
        }
        #region イベント
        /// <summary>
        /// Change listener for RpContent.
        /// </summary>
        private void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // パンくず再描画
            BreadCrumbsUtility.CreateBreadCrumbs(CtlStkPnlBreadCrumbs, ViewModelObj.RpContent.Value);

            // A new editor view is built on every RpContent change, from the condition manager's
            // current condition, and replaces whatever the grid held before.
            var genJyoukenView = new GenJyoukenView()
            {
                MeisaiData = ViewModelObj.RpConditionManager.Value.CurrentConditionManager
            };

            // 区分値条件を描画する
            var grid = CtlGenJyoukenGrid;
            foreach (var oldView in grid.Children.OfType<IDisposable>().ToList())
            {
                oldView.Dispose();
            }
            grid.Children.Clear();
            grid.Children.Add(genJyoukenView);
        }

        /// <summary>
        /// The lower grid always ends in one filler column. Each list box gets a star column and
        /// its splitter gets a 1-pixel column, both inserted before the filler. Remove drops the
        /// last list box and splitter plus their two columns. Example: with columns [star, split,
        /// star, split, filler], Count-3 is 2, so columns 2 and 3 go and [star, split, filler]
        /// remains. Reset clears everything, filler included, and the next Add creates it again.
        /// </summary>
        private void Value_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // 要素がコレクションに追加されたとき
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    {
                        // 以下の条件リストボックスを作成する

                        var items = ViewModelObj.RpItemsList.Value.LastOrDefault();
                        // Nothing is drawn when the collection is empty after the change.
                        if (items == null)
                        {
                            return;
                        }


                        // 以下の条件がない場合（最初の場合）
                        if (this.gdLowerConditions.ColumnDefinitions.Count == 0)
                        {
                            //Boxのスペースを追加します
                            this.gdLowerConditions.ColumnDefinitions.Add(new ColumnDefinition());
                        }

                        // GridSplitterを後ろから２番目に挿入するため
                        // 最後から１番目のカラム定義を先に追加する
                        // ※直前の分割できるボックスの幅を広げる
                        this.gdLowerConditions.ColumnDefinitions.Insert(
                            this.gdLowerConditions.ColumnDefinitions.Count - 1,   // index
                            new ColumnDefinition
                            {
                                Width = new GridLength(1, GridUnitType.Star)
                            });
                        // 以下の条件リストを作成する
                        var sledLb = new SekopaEditListBox()
                        {
                            Items = items,
                        };
                        sledLb.SetValue(Grid.ColumnProperty, this.gdLowerConditions.ColumnDefinitions.Count - 2);

                        // コントロールの選択された項目と
                        //　viewModelの選択された項目をバインドする
                        sledLb.SetBinding(SekopaEditListBox.SelectedItemProperty,
                            new Binding("RpSelectedItem.Value")
                            {
                                Source = items,
                                Mode = BindingMode.TwoWay
                            });

                        // The double-click is pushed back into the view model's
                        // RpDoubleClickedItem the same two-way way as the selection.
                        sledLb.SetBinding(SekopaEditListBox.DoubleClickItemProperty,
                            new Binding("RpDoubleClickedItem.Value")
                            {
                                Source = items,
                                Mode = BindingMode.TwoWay
                            });

                        // Right-button release goes through the same handler, so either button
                        // advances.
                        sledLb.MouseLeftButtonUp += this.EditListBox_MouseLeftButtonUp;
                        sledLb.MouseRightButtonUp += this.EditListBox_MouseLeftButtonUp;
                        // The new list box receives the screen's current manager when it is
                        // created; later MeisaiData changes do not reach it here.
                        sledLb.ViewModelObj.ScreenLayerManager = this.MeisaiData;
                        this.gdLowerConditions.Children.Add(sledLb);

                        // Worked trace for the first Add: columns start at [filler]. The star
                        // column goes in at index 0 and the list box sits in column Count-2 = 0.
                        // This 1-pixel column then goes in at index 1.
                        this.gdLowerConditions.ColumnDefinitions.Insert(
                            this.gdLowerConditions.ColumnDefinitions.Count - 1,   // index
                            new ColumnDefinition {  Width = new GridLength(1) });

                        // 分割GridSplitterを作成する
                        var splitter = new GridSplitter
                        {
                            Focusable = false,
                            Width = 1,
                            VerticalAlignment = VerticalAlignment.Stretch,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            Background = Brushes.DarkGray
                        };
                        // Still in the first Add, columns are now [star, split, filler], so the
                        // splitter lands in column 1. The children are list box then splitter,
                        // which is the order Remove and the click handler depend on.
                        splitter.SetValue(Grid.ColumnProperty, this.gdLowerConditions.ColumnDefinitions.Count - 2);
                        this.gdLowerConditions.Children.Add(splitter);

                        // スクロールビューアーを右端に移動させる
                        this.scLowerConditins.ScrollToRightEnd();
                    }
                    break;
                // 要素がコレクションから削除されたとき
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    {
                        // 最後尾の以下の条件リストを削除します

                        //　リストボックスを削除する
                        this.gdLowerConditions.Children.RemoveRange(this.gdLowerConditions.Children.Count - 2, 2);

                        //　カラム定義を削除する
                        this.gdLowerConditions.ColumnDefinitions.RemoveRange(this.gdLowerConditions.ColumnDefinitions.Count - 3, 2);
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // The guard lets a Reset on an already empty grid do nothing.
                    if (this.gdLowerConditions.Children.Count != 0)
                    {
                        //　すべての以下の条件を削除する
                        this.gdLowerConditions.Children.RemoveRange(0, this.gdLowerConditions.Children.Count);

                        //　カラム定義を削除する
                        this.gdLowerConditions.ColumnDefinitions.RemoveRange(0, this.gdLowerConditions.ColumnDefinitions.Count);
                    }
                    break;

                // Replace and Move are not handled, so those changes throw.
                default:
                    // その他の時
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Being static, this guard is shared by every instance of this view. It blocks re-entry
        /// while DoEvents pumps messages during a click.
        /// </summary>
        private static bool IsMouseUpEventProcessing = false;
        private void EditListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsMouseUpEventProcessing)
            {
                e.Handled = true;
                return;
            }

            // Children alternate list box, splitter, so the last list box sits at Count-2.
            // Example: with 4 children, index 2 passes the test and index 0 does not.
            var index = gdLowerConditions.Children.IndexOf(sender as UIElement);
            if (gdLowerConditions.Children.Count <= index + 2)
            {
                var selectedItem = (((SekopaEditListBox)sender).DataContext as SekopaEditListBoxModel).RpSelectedItem.Value;
                if (selectedItem == null)
                {
                    return;
                }
                // A click on an Input item does not advance; only choice items move to the next
                // condition.
                if (selectedItem.Value.InputType == ConditionInputType.Input)
                {
                    return;
                }

                IsMouseUpEventProcessing = true;
                ViewModelObj.MoveToNextConditionByClick(selectedItem);
                // Pumps the dispatcher so list boxes added by the view model are laid out before
                // focus is set. Without this, ContainerFromIndex returns null and focus does not
                // move.
                DoEvents();

                if (gdLowerConditions.Children.Count > 0)
                {
                    // Focus always goes back to the first lower list box, not the one that was
                    // clicked.
                    var control = gdLowerConditions.Children[0] as SekopaEditListBox;
                    if (control.listBox.Items.Count > 0)
                    {
                        if (((PriceTableConditionListItemViewModel)control.listBox.Items[0]).Value.InputType == ConditionInputType.Input)
                        {
                            SetFocusOnListBoxItem(control.listBox, 0);
                        }
                        else
                        {
                            SetFocusOnListBoxItem(control.listBox, control.listBox.SelectedIndex);
                        }
                    }
                }
                IsMouseUpEventProcessing = false;
            }
        }

        /// <summary>
        /// Keeps the selected top-level condition visible when the selection changes by keyboard or
        /// by code.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 選択された要素までスクロールする
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
        }

        /// <summary>
        /// Wired to both mouse buttons on the top-level list. If the first lower list starts with
        /// an Input item, focus jumps to it so typing can begin at once.
        /// </summary>
        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (gdLowerConditions.Children.Count == 0)
            {
                return;
            }
            var listBox = ((SekopaEditListBox)gdLowerConditions.Children[0]);
            if (listBox.listBox.Items.Count == 0)
            {
                return;
            }
            if (((PriceTableConditionListItemViewModel)listBox.listBox.Items[0]).Value.InputType == ConditionInputType.Input)
            {
                var ctl = ((SekopaEditListBox)gdLowerConditions.Children[0]);
                SetFocusOnListBoxItem(listBox.listBox, 0);
                return;
            }
        }

        /// <summary>
        /// Shared by the top-level list and the lower ScrollViewer, told apart by sender. Both
        /// paths act only on the first lower list box.
        /// </summary>
        private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 次に表示されている最上部の条件のインデックスを取得する
            int GetNextVisibleItemIndex(int currentIndex)
            {
                // Returns the next index whose RpIsVisible is true, or -1. Example: with
                // visibility [true, false, true], current 0 gives 2 and current 2 gives -1.
                int nextIndex = -1;
                for (int i = currentIndex + 1; i < CtlUpperConditions.Items.Count; i++)
                {
                    if (((PriceTableConditionLevel0ListItemViewModel)CtlUpperConditions.Items[i]).RpIsVisible.Value)
                    {
                        nextIndex = i;
                        break;
                    }
                }
                return nextIndex;
            }

            if (gdLowerConditions.Children.Count == 0)
            {
                return;
            }

            // Keys that arrive while DoEvents is pumping are swallowed, so navigation cannot start
            // again part way through.
            if (ViewModelObj.RpContent.Value.IsInProcessOfRendering)
            {
                e.Handled = true;
                return;
            }

            if (sender is ListBox)
            {
                // Right on the top-level list moves focus into the first lower list, at its
                // selection or at item 0.
                if (e.Key == Key.Right)
                {
                    e.Handled = true;
                    var ctl = ((SekopaEditListBox)gdLowerConditions.Children[0]);
                    if (ctl.listBox.SelectedIndex == -1)
                    {
                        SetFocusOnListBoxItem(ctl.listBox, 0);
                        return;
                    }
                    SetFocusOnListBoxItem(ctl.listBox, ctl.listBox.SelectedIndex);
                    return;
                }
            }
            else if (sender is ScrollViewer)
            {
                // PreviewKeyDown tunnels, so the ScrollViewer sees keys before the focused list
                // box inside it.
                var ctl = ((SekopaEditListBox)gdLowerConditions.Children[0]);

                // 選択アイテムを取得する
                var item = ((PriceTableConditionListItemViewModel)ctl.listBox.SelectedItem);
                if (item == null)
                {
                    return;
                }
                ConditionInputType inputType = item.Value.InputType;

                // When the item is Input and quantity entry is allowed, only Enter is handled
                // here. Other keys reach the input control unchanged.
                if (inputType == ConditionInputType.Input && CanQuantityInput())
                {
                    if (e.Key != Key.Enter)
                    {
                        return;
                    }
                }

                if (e.Key == Key.Left)
                {
                    e.Handled = true;
                    SetFocusOnListBoxItem(CtlUpperConditions, CtlUpperConditions.SelectedIndex);
                    return;
                }

                if (e.Key == Key.Enter || e.Key == Key.Right)
                {
                    e.Handled = true;

                    // Enter/Right on a Reference item runs the list box's double-click action,
                    // unless the previous move set recommendSkipped.
                    if (inputType == ConditionInputType.Reference)
                    {
                        if (recommendSkipped == false)
                        {
                            ctl.ListBox_MouseDoubleClickImpl(ctl.listBox, null);
                        }
                        recommendSkipped = false;
                        return;
                    }

                    // With no later visible top-level condition, Enter/Right goes on to the next
                    // screen instead.
                    if (GetNextVisibleItemIndex(CtlUpperConditions.SelectedIndex) == -1)
                    {
                        // 次の画面へ移動する
                        if (ViewModelObj.RcNextView.CanExecute())
                        {
                            ViewModelObj.RcNextView.Execute();
                        }
                        return;
                    }

                    int selectedIndex = GetNextVisibleItemIndex(CtlUpperConditions.SelectedIndex);
                    // 最上部の条件を+1する
                    SetFocusOnListBoxItem(CtlUpperConditions, GetNextVisibleItemIndex(CtlUpperConditions.SelectedIndex));
                    // After pumping, a selected index different from the target means something
                    // else changed the selection while messages ran; that case sets
                    // recommendSkipped.
                    DoEvents();
                    if (CtlUpperConditions.SelectedIndex != selectedIndex)
                    {
                        // 選択項目が移動したので、おすすめはスキップしなので
                        recommendSkipped = true;
                    }
                    // 最上部の条件を+1した条件を選択する
                    if (gdLowerConditions.Children.Count > 0)
                    {
                        var subCtl = ((SekopaEditListBox)gdLowerConditions.Children[0]);
                        if (subCtl.listBox.SelectedIndex == -1)
                        {
                            SetFocusOnListBoxItem(subCtl.listBox, 0);
                            return;
                        }
                        SetFocusOnListBoxItem(subCtl.listBox, subCtl.listBox.SelectedIndex);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the sub-list whose selected item has the selected top-level
        /// condition's code is of type Input or ReferenceQuantityInput. With no matching list, the
        /// type is null and the result is false.
        /// </summary>
        private bool CanQuantityInput()
        {
            var result = true;
            var selectCode = ViewModelObj.RpSelectedLevel0Item.Value?.Value.ConditionCode.Value ?? string.Empty;

            var item = ViewModelObj.RpItemsList.Value
                .FirstOrDefault(x => x.RpSelectedItem.Value?.Value.ConditionCode.Value == selectCode);

            var type = item?.RpSelectedItem.Value?.Value.InputType;
            switch (type)
            {
                case ConditionInputType.Input:
                case ConditionInputType.ReferenceQuantityInput:
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Pushes a nested dispatcher frame that ends from a Background-priority callback. Every
        /// queued operation at higher priority, such as layout, render and input, runs first. The
        /// rendering flag covers exactly that window.
        /// </summary>
        private void DoEvents()
        {
            // 再描画中フラグを設定
            ViewModelObj.RpContent.Value.IsInProcessOfRendering = true;

            // イベントループの再開を要求するネストされたフレームを作成
            DispatcherFrame frame = new DispatcherFrame();

            // デリゲートを作成する
            DispatcherOperationCallback callback = new DispatcherOperationCallback(obj =>
            {
                ((DispatcherFrame)obj).Continue = false;
                // 再描画中フラグをクリア
                ViewModelObj.RpContent.Value.IsInProcessOfRendering = false;
                return null;
            });

            // 遅延処理でフレームの終了を待つ
            Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background, callback, frame);

            // フレームを開始
            Dispatcher.PushFrame(frame);
        }
        #endregion


        #region 定義体編集画面遷移


        /// <summary>
        /// -1 means no selection and is ignored. A container that has not been generated yet yields
        /// null, and then nothing changes.
        /// </summary>
        private void SetFocusOnListBoxItem(ListBox listBox, int index)
        {
            if (index == -1)
            {
                return;
            }
            // アイテムのGUIを紐づけた位置にあるリストボックスアイテムを選択状態にする
            if (listBox.ItemContainerGenerator.ContainerFromIndex(index) is ListBoxItem item)
            {
                // The item gets keyboard focus first, then the list's selection is set to match
                // it.
                item.Focus();
                listBox.SelectedItem = listBox.Items[index];
            }
        }


        #endregion

        #region ポップアップ制御
        /// <summary>
        /// ポップアップ表示
        /// </summary>
        /// <summary>
        /// Shows the view model's learning and recommendation choices on the popup's radio buttons.
        /// </summary>
        private void LearningPopup_Opened(object sender, EventArgs e)
        {
            rdoLearning.IsChecked = ViewModelObj.RpLearning.Value == Model.Types.PriceTableLearningType.Learning;
            rdoClear.IsChecked = ViewModelObj.RpLearning.Value == Model.Types.PriceTableLearningType.Clear;
            rdoUseRecommend.IsChecked = ViewModelObj.RpRecommendLearning.Value == Model.Types.PriceTableRecommendLearningType.UseRecommend;
            rdoNotUseRecommend.IsChecked = ViewModelObj.RpRecommendLearning.Value == Model.Types.PriceTableRecommendLearningType.NotUseRecommend;
        }

        /// <summary>
        /// Hands the checked radio button's choice to the view model.
        /// </summary>
        private void LearningRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == rdoLearning) ViewModelObj.RpLearning.Value = Model.Types.PriceTableLearningType.Learning;
            else if (sender == rdoClear) ViewModelObj.RpLearning.Value = Model.Types.PriceTableLearningType.Clear;
            else if (sender == rdoUseRecommend) ViewModelObj.RpRecommendLearning.Value = Model.Types.PriceTableRecommendLearningType.UseRecommend;
            else if (sender == rdoNotUseRecommend) ViewModelObj.RpRecommendLearning.Value = Model.Types.PriceTableRecommendLearningType.NotUseRecommend;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // StaysOpen is false, so the popup also closes when the user clicks outside it.
            popup1.IsOpen = !popup1.IsOpen;
        }
        #endregion

        /// <summary>
        /// Selects the first top-level condition when none is selected, then focuses it. If the
        /// first lower list starts with an Input item, it pumps messages first so that item's
        /// container exists.
        /// </summary>
        public void FocusAny()
        {
            if (CtlUpperConditions.SelectedIndex == -1)
            {
                CtlUpperConditions.SelectedIndex = 0;
            }
            SetFocusOnListBoxItem(CtlUpperConditions, CtlUpperConditions.SelectedIndex);

            if (gdLowerConditions.Children.Count == 0)
            {
                return;
            }
            var listBox = ((SekopaEditListBox)gdLowerConditions.Children[0]);
            if (listBox.listBox.Items.Count == 0)
            {
                return;
            }
            if (((PriceTableConditionListItemViewModel)listBox.listBox.Items[0]).Value.InputType == ConditionInputType.Input)
            {
                DoEvents();
                SetFocusOnListBoxItem(listBox.listBox, 0);

            }
        }

        /// <summary>
        /// Set as the view model's SelectLevel0Action. It does nothing when the container for the
        /// selected item is not generated.
        /// </summary>
        private void SelectLevel0()
        {
            var container = CtlUpperConditions.ItemContainerGenerator.ContainerFromItem(ViewModelObj.RpSelectedLevel0Item.Value);
            var listItem = container as ListBoxItem;

            if (listItem != null)
            {
                // Selection is queued at Render priority rather than set right away.
                listItem.Dispatcher.BeginInvoke((Action)(() => listItem.IsSelected = true), DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Passes the stack node straight to the view model's RpPDFStackViewModel.
        /// </summary>
        public void SetPDFStackViewModel(StackNodeViewModel pdfStackViewModel)
        {
            ViewModelObj.RpPDFStackViewModel.Value = pdfStackViewModel;
        }

        public void Dispose()
        {
            // Detaches the handlers the constructor attached.
            ViewModelObj.RpItemsList.Value.CollectionChanged -= Value_CollectionChanged;
            ViewModelObj.RpContent.PropertyChanged -= RpContent_PropertyChanged;

            if (CtlGenJyoukenGrid.Children.Count > 0)
            {
                // Goes in reverse so RemoveAt(i) never shifts an index still to be visited; each
                // disposable child is disposed before it is removed.
                for (int i = CtlGenJyoukenGrid.Children.Count -1 ; i >= 0; i--)
                {
                    // 明示的に Viewを破棄しないとリークする
                    (CtlGenJyoukenGrid.Children[i] as IDisposable)?.Dispose();
                    CtlGenJyoukenGrid.Children.RemoveAt(i);
                }
            }

            // 明示的にViewModelを破棄しないとリークする
            ViewModelObj?.Dispose();
        }
    }
}
