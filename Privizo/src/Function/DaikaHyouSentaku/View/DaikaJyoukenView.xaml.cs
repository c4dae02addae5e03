/*
 * Runs the condition-selection screen. The upper list holds the top-level conditions. The lower
 * grid gains one EditListBox column, followed by a 1-pixel splitter, for each entry the view model
 * appends to RpItemsList. Mouse-up and key handlers decide when to advance, through
 * MoveToNextConditionByClick, the first column's double-click path or RcNextView, and then move
 * keyboard focus between the upper list and the first lower column. These moves rely on DoEvents
 * pumping the dispatcher so item containers exist before they are looked up, and
 * IsInProcessOfRendering blocks key input while that runs. Dispose undoes the constructor's
 * subscriptions.
 */
using Privizo.Function.DaikaHyouSentaku.CustomControl;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace Privizo.Function.DaikaHyouSentaku.View
{
    /// <summary>
    /// DaikaJyoukenView.xaml の相互作用ロジック
    /// </summary>
    public partial class DaikaJyoukenView : UserControl, IDaikaNavigationTargetView, IDisposable
    {
        /// <summary>
        /// Setting MeisaiData, from a binding or from code, passes the value into the view model's
        /// RpContent, which in turn drives RpContent_PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty MeisaiDataProperty = DependencyProperty.Register(
            "MeisaiData", typeof(ScreenLayerManager), typeof(DaikaJyoukenView),
            new PropertyMetadata(null, MeisaiDataPropertyChanged));

        public ScreenLayerManager MeisaiData
        {
            get => (ScreenLayerManager)GetValue(MeisaiDataProperty);
            set => SetValue(MeisaiDataProperty, value);
        }

        /// <summary>
        /// Both casts use the null-forgiving operator, so this throws a NullReferenceException if
        /// the DataContext is not a DaikaJyoukenViewModel at the time of the change. A null new
        /// value is passed through as it is.
        /// </summary>
        private static void MeisaiDataPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e)
        {
            ((dpObj as DaikaJyoukenView)!.DataContext as DaikaJyoukenViewModel)!.RpContent.Value =
                (e.NewValue as ScreenLayerManager)!;
        }

        public DaikaJyoukenView()
        {
            InitializeComponent();

            // Each instance gets fresh GUID group names, so its two radio pairs stay mutually
            // exclusive only within their own pair and do not group with the pairs of another
            // instance of this view in the same window.
            var groupName1 = Guid.NewGuid().ToString();
            var groupName2 = Guid.NewGuid().ToString();
            rdoLearning.GroupName = groupName1;
            rdoClear.GroupName = groupName1;
            rdoUseRecommend.GroupName = groupName2;
            rdoNotUseRecommend.GroupName = groupName2;
            ViewModelObj.SelectLevel0Action = SelectLevel0;
            // The handler is attached to the collection instance present now, so it keeps tracking
            // only that instance; Dispose detaches it from the instance present at that time.
            ViewModelObj.RpItemsList.Value.CollectionChanged += Value_CollectionChanged;
            ViewModelObj.RpContent.PropertyChanged += RpContent_PropertyChanged;
        }

        private void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Each content change rebuilds the breadcrumb panel and replaces the embedded
            // GenJyoukenView with a new one for the current condition manager, so at most one
            // child stays in CtlGenJyoukenGrid.
            ViewModel.Utilities.BreadCrumbsUtility.CreateBreadCrumbs(CtlStkPnlBreadCrumbs, ViewModelObj.RpContent.Value);

            var view = new GenJyoukenView()
            {
                MeisaiData =  ViewModelObj.RpConditionManager.Value.CurrentConditionManager,
            };
            foreach (var oldView in CtlGenJyoukenGrid.Children.OfType<IDisposable>().ToList())
            {
                oldView.Dispose();
            }
            CtlGenJyoukenGrid.Children.Clear();
            CtlGenJyoukenGrid.Children.Add(view);
        }

        /// <summary>
        /// Keeps the lower grid in step with RpItemsList. Add builds the new column from the list's
        /// last element, not from e.NewItems. Remove always drops the rightmost column and
        /// splitter, whatever e.OldStartingIndex says. Replace and Move throw
        /// NotSupportedException.
        /// </summary>
        private void Value_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        var last = ViewModelObj.RpItemsList.Value.LastOrDefault();
                        if (last == null)
                        {
                            return;
                        }

                        // The grid always ends in one filler column, and each new pair is inserted
                        // in front of it. For example, on the first Add the columns go [] → [F] →
                        // [S0, F] with the list at column 0, then [S0, P0, F] with the splitter at
                        // column 1. On the second Add the list goes to column 2 and the splitter
                        // to column 3.
                        if (gdLowerConditions.ColumnDefinitions.Count == 0)
                        {
                            gdLowerConditions.ColumnDefinitions.Add(new ColumnDefinition());
                        }

                        gdLowerConditions.ColumnDefinitions.Insert(gdLowerConditions.ColumnDefinitions.Count - 1, new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) } );

                        EditListBox listBox = new EditListBox()
                        {
                            Items = last
                        };

                        // Count - 2 is the star column just inserted, the one in front of the
                        // filler.
                        listBox.SetValue(Grid.ColumnProperty, gdLowerConditions.ColumnDefinitions.Count - 2);

                        listBox.SetBinding(EditListBox.SelectedItemProperty, new Binding("RpSelectedItem.Value")
                        {
                            Source = last,
                            Mode = BindingMode.TwoWay
                        });

                        listBox.SetBinding(EditListBox.DoubleClickItemProperty, new Binding("RpDoubleClickedItem.Value")
                        {
                            Source = last,
                            Mode = BindingMode.TwoWay
                        });


                        listBox.MouseLeftButtonUp += EditListBox_MouseLeftButtonUp;
                        // Right-button release goes through the same handler, so a right click on
                        // the deepest column also advances.
                        listBox.MouseRightButtonUp += EditListBox_MouseLeftButtonUp;
                        // Children are added list then splitter, so the list for level k sits at
                        // child index 2k. The click and key handlers depend on this.
                        listBox.ViewModelObj.ScreenLayerManager = MeisaiData;

                        gdLowerConditions.Children.Add(listBox);

                        // SplitBar

                        gdLowerConditions.ColumnDefinitions.Insert(gdLowerConditions.ColumnDefinitions.Count - 1,
                            new ColumnDefinition() { Width = new GridLength(1) });

                        var gridSplitter = new GridSplitter()
                        {
                            Focusable = false,
                            Width = 1,
                            VerticalAlignment = VerticalAlignment.Stretch,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            Background = Brushes.DarkGray,
                        };

                        gridSplitter.SetValue(Grid.ColumnProperty, gdLowerConditions.ColumnDefinitions.Count - 2);

                        gdLowerConditions.Children.Add(gridSplitter);

                        // 列追加時にスクロールする
                        
                        scLowerConditins.ScrollToRightEnd();
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // For example, with columns [S0, P0, S1, P1, F] (Count 5), RemoveRange(2, 2)
                    // leaves [S0, P0, F], keeping the filler. The last two children are the
                    // matching list and splitter.
                    gdLowerConditions.Children.RemoveRange(gdLowerConditions.Children.Count - 2, 2);
                    gdLowerConditions.ColumnDefinitions.RemoveRange(gdLowerConditions.ColumnDefinitions.Count - 3, 2);
                    break;
                case NotifyCollectionChangedAction.Reset:

                    // Reset also removes the filler column, so the next Add recreates it through
                    // the Count == 0 branch.
                    if (gdLowerConditions.Children.Count != 0)
                    {
                        gdLowerConditions.Children.RemoveRange(0, gdLowerConditions.Children.Count);
                        gdLowerConditions.ColumnDefinitions.RemoveRange(0, gdLowerConditions.ColumnDefinitions.Count);
                    }
                    break;
                default:
                    throw new NotSupportedException();

            }
        }

        /// <summary>
        /// This is static, so it is shared by every instance of this view. It swallows mouse-up
        /// events that arrive while DoEvents is pumping messages during a move.
        /// </summary>
        private static bool IsMouseUpEventProcessing = false;

        private void EditListBox_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsMouseUpEventProcessing)
            {
                e.Handled = true;
                return;
            }

            // Only the deepest column advances. Its list sits at Count - 2, so with two levels
            // (Count 4) index 2 passes, because 4 <= 4, and index 0 fails, because 4 <= 2 is
            // false.
            var index = gdLowerConditions.Children.IndexOf(sender as UIElement);

            if (gdLowerConditions.Children.Count <= index + 2)
            {
                var target = (((sender as EditListBox ?? throw new InvalidCastException()).DataContext as EditListBoxModel)!.RpSelectedItem
                    .Value);

                if (target == null)
                {
                    return;
                }

                // Clicking an Input item does not advance, so the user can type a value in it.
                if (target.Value.InputType == ConditionInputType.Input)
                {
                    return;
                }

                IsMouseUpEventProcessing = true;

                ViewModelObj.MoveToNextConditionByClick(target);
                // This pumps the dispatcher so the columns built by the move are laid out and have
                // containers before focus is set on them.
                DoEvents();

                if (gdLowerConditions.Children.Count > 0)
                {
                    var first = (EditListBox)gdLowerConditions.Children[0];
                    if (first.listBox.Items.Count > 0)
                    {
                        var firstInput = (PriceTableConditionListItemViewModel)first.listBox.Items[0];

                        // The first column's Input item takes focus at index 0. Any other kind
                        // keeps its current selection, and with SelectedIndex -1 nothing is
                        // focused.
                        if (firstInput.Value.InputType == ConditionInputType.Input)
                        {
                            SetFocusOnListBoxItem(first.listBox, 0);
                        }
                        else
                        {
                            SetFocusOnListBoxItem(first.listBox, first.listBox.SelectedIndex);
                        }
                    }
                }

                IsMouseUpEventProcessing = false;
            }
        }

        /// <summary>
        /// Brings the newly selected item into view so the selection is not hidden after a keyboard
        /// or programmatic change.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox listBox)
            {
                listBox.ScrollIntoView(listBox.SelectedItem);
            }
        }

        /// <summary>
        /// Moves focus into the first lower column only when its first item is an Input item, so
        /// the user can start typing at once.
        /// </summary>
        private void ListBox_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (gdLowerConditions.Children.Count == 0)
            {
                return;
            }

            var first = (EditListBox)gdLowerConditions.Children[0];
            if (first.listBox.Items.Count == 0)
            {
                return;
            }

            var firstInput = (PriceTableConditionListItemViewModel)first.listBox.Items[0];

            if (firstInput.Value.InputType == ConditionInputType.Input)
            {
                SetFocusOnListBoxItem(first.listBox, 0);
            }
        }

        /// <summary>
        /// Set when moving to the next upper item does not leave the selection on the requested
        /// index. The next Return or Right on a Reference item then skips one double-click and
        /// clears the flag.
        /// </summary>
        private bool recommendSkipped = false;

        private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (gdLowerConditions.Children.Count == 0)
            {
                return;
            }

            // Keys pressed while DoEvents is pumping are swallowed, so focus changes do not nest.
            if (ViewModelObj.RpContent.Value.IsInProcessOfRendering)
            {
                e.Handled = true;
                return;
            }

            // A ListBox sender handles only Right, moving from the upper list into the first lower
            // column. A ScrollViewer sender handles keys inside the lower area.
            if (sender is ListBox )
            {
                if (e.Key == Key.Right)
                {
                    e.Handled = true;
                    var first = (EditListBox)gdLowerConditions.Children[0];
                    if (first.listBox.SelectedIndex == -1)
                    {
                        SetFocusOnListBoxItem(first.listBox, 0);
                        return;
                    }

                    SetFocusOnListBoxItem(first.listBox, first.listBox.SelectedIndex);
                    return;
                }
            }
            else if (sender is ScrollViewer)
            {
                var first = (EditListBox)gdLowerConditions.Children[0];
                var selectedItem = (PriceTableConditionListItemViewModel)first.listBox.SelectedItem;
                if (selectedItem == null)
                {
                    return;
                }

                var inputType = selectedItem.Value.InputType;

                // While an input-type item is being edited, every key except Return is left
                // unhandled so it reaches the edit field.
                if (inputType == ConditionInputType.Input && IsSelectedConditionInput() && e.Key != Key.Return)
                {
                    return;
                }

                if (e.Key == Key.Left)
                {
                    e.Handled = true;

                    SetFocusOnListBoxItem(CtlUpperConditions, CtlUpperConditions.SelectedIndex);
                    return;
                }

                if (e.Key == Key.Return || e.Key == Key.Right)
                {
                    // Return or Right does not advance while the input item shows a validation
                    // message.
                    if (inputType == ConditionInputType.Input && selectedItem.RpInputValueErrorMessage.Value != string.Empty)
                    {
                        // 入力項目エラーがあれば次へ行かない
                        return;
                    }

                    e.Handled = true;

                    // A Reference item advances through the first column's double-click logic
                    // instead of moving the upper selection.
                    if (inputType == ConditionInputType.Reference)
                    {
                        if (!recommendSkipped)
                        {
                            first.ListBox_MouseDoubleClickImpl(first.listBox, null);
                        }
                        recommendSkipped = false;
                        return;
                    }

                    // Finds the next upper item whose RpIsVisible is true, skipping hidden
                    // conditions. It returns -1 when there is none, and that -1 hands over to
                    // RcNextView.
                    int GetNextVisibleItemIndex(int currentIndex)
                    {
                        int nextIndex = -1;

                        for (int i = currentIndex + 1; i < CtlUpperConditions.Items.Count; i++)
                        {
                            if (((PriceTableConditionLevel0ListItemViewModel)(CtlUpperConditions.Items[i])).RpIsVisible.Value)
                            {
                                nextIndex = i;
                                break;
                            }
                        }
                        return nextIndex;
                    }

                    if (GetNextVisibleItemIndex(CtlUpperConditions.SelectedIndex) == -1)
                    {
                        if (ViewModelObj.RcNextView.CanExecute())
                        {
                            ViewModelObj.RcNextView.Execute();
                        }
                    }
                    else
                    {
                        var nextIndex = GetNextVisibleItemIndex(CtlUpperConditions.SelectedIndex);

                        SetFocusOnListBoxItem(CtlUpperConditions, nextIndex);
                        // シングルビューのときだけイベントを待たずにIndexがピボットされる
                        DoEvents();

                        // If the selection did not land on nextIndex, the following Reference
                        // advance is skipped once through recommendSkipped.
                        if (CtlUpperConditions.SelectedIndex != nextIndex)
                        {
                            recommendSkipped = true;
                        }

                        // シングルビューのとき、二番目以降はセットしない
                        if (gdLowerConditions.Children .Count > 0)
                        {
                            var second = (EditListBox)gdLowerConditions.Children[0];
                            if (second.listBox.SelectedIndex == -1)
                            {
                                SetFocusOnListBoxItem(second.listBox, 0);
                                return;
                            }

                            SetFocusOnListBoxItem(second.listBox, second.listBox.SelectedIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// アクティプロのリストボックスのフォーカスが不安定になる問題を何とかするために、同処理を仕込む
        /// </summary>
        private void DoEvents()
        {
            ViewModelObj.RpContent.Value.IsInProcessOfRendering = true;
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherOperationCallback callback = delegate (object obj)
            {
                ((DispatcherFrame)obj).Continue = false;
                ViewModelObj.RpContent.Value.IsInProcessOfRendering = false;
                return null;
            };
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, callback, frame);
            Dispatcher.PushFrame(frame);
        }


        /// <summary>
        /// ContainerFromIndex returns null for an item whose container is not generated, for
        /// example one not yet laid out or virtualized. In that case neither focus nor selection
        /// changes, which is why callers pump with DoEvents first.
        /// </summary>
        private void SetFocusOnListBoxItem(ListBox listBox, int index)
        {
            if (index == -1)
            {
                return;
            }
            var selectedItem = listBox.ItemContainerGenerator.ContainerFromIndex(index);

            if (selectedItem is ListBoxItem listBoxItem)
            {
                listBoxItem.Focus();
                listBox.SelectedItem = listBox.Items[index];
            }
        }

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
            popup1.IsOpen = !popup1.IsOpen;
        }


        /// <summary>
        /// Selects the first upper item if nothing is selected, focuses the upper list, and moves
        /// into the first lower column only when that column starts with an Input item.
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

            var first = (EditListBox)gdLowerConditions.Children[0];
            if (first.listBox.Items.Count == 0)
            {
                return;
            }

            var firstInput = (PriceTableConditionListItemViewModel)first.listBox.Items[0];

            if (firstInput.Value.InputType == ConditionInputType.Input)
            {
                DoEvents();
                SetFocusOnListBoxItem(first.listBox, 0);
            }
        }

        /// <summary>
        /// Selects the container of the view model's level-0 item at Render priority, so the change
        /// is applied through the dispatcher rather than at once. If no container exists for the
        /// item yet, nothing happens.
        /// </summary>
        private void SelectLevel0()
        {
            DependencyObject item = CtlUpperConditions.ItemContainerGenerator.ContainerFromItem(ViewModelObj.RpSelectedLevel0Item.Value);
            if (item is ListBoxItem listItem)
            {
                listItem.Dispatcher.BeginInvoke(new Action(() => { listItem.IsSelected = true; }), DispatcherPriority.Render);
            }
        }

        public void SetPDFStackViewModel(Privizo.Pages.Stack.Common.ViewModels.StackNodeViewModel pdfStackViewModel)
        {
            ViewModelObj.RpPDFStackViewModel.Value = pdfStackViewModel;
        }

        public void Dispose()
        {
            ViewModelObj.RpItemsList.Value.CollectionChanged -= Value_CollectionChanged;
            ViewModelObj.RpContent.PropertyChanged -= RpContent_PropertyChanged;

            if (CtlGenJyoukenGrid.Children.Count > 0)
            {
                // The loop runs from the end so RemoveAt does not shift the indices still to be
                // visited. Each child is disposed before it is removed.
                for (int i = CtlGenJyoukenGrid.Children.Count - 1; i >= 0; i--)
                {
                    (CtlGenJyoukenGrid.Children[i] as IDisposable)?.Dispose();
                    CtlGenJyoukenGrid.Children.RemoveAt(i);
                }
            }
            ViewModelObj?.Dispose();
        }

        /// <summary>
        /// Looks for the lower list whose selected item has the same condition code as the selected
        /// top-level item. It returns true when that item is Input or ReferenceQuantityInput. If no
        /// list matches, the enum's default value is tested instead.
        /// </summary>
        bool IsSelectedConditionInput()
        {
            bool b = true;

            string selectCode = ViewModelObj.RpSelectedLevel0Item.Value?.Value.ConditionCode.Value ?? string.Empty;

            var priceTableConditionListBoxViewModel =  ViewModelObj.RpItemsList.Value?.FirstOrDefault(x => x.RpSelectedItem.Value?.Value.ConditionCode.Value == selectCode);

            var inputType = priceTableConditionListBoxViewModel?.RpSelectedItem.Value?.Value.InputType ?? default;

            switch (inputType)
            {
                case ConditionInputType.Input :
                case ConditionInputType.ReferenceQuantityInput :
                    break;
                default :
                    b = false;
                    break;
            }

            return b;
        }
    }
}
