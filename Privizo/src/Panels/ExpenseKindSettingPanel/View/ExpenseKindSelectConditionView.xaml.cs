/*
 * Builds and drives a cascading condition picker: a root list and, in gdLowerConditions, one
 * ConditionListBoxView per entry of the view model's HierarchyConditions, each followed by a
 * one-pixel splitter. The grid follows that collection through its CollectionChanged event, so
 * list boxes sit at even child indices, splitters at odd ones, and the list at child 2·L shows the
 * items below a level-L item. The mouse and key handlers read an item's Level to find the next or
 * previous list. When a leaf is chosen they ask the view model to advance, then flush the
 * dispatcher so new item containers exist before focus moves.
 */
using ActiproSoftware.Windows.Controls.Editors;
using Privizo.Common.Windows;
using Privizo.Elements;
using Privizo.Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views;
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Privizo.Panels.ExpenseKindSettingPanel.View
{
  /// <summary>
  /// View for ExpenseKindSelectConditionView.xaml
  /// </summary>
  public partial class ExpenseKindSelectConditionView : UserControl, IDisposable
  {
    /// <summary>
    /// Set when a text box inside a lower list has handled Enter, so that the next Enter or Right
    /// handled by ListBoxSecondaryKeyDown skips MoveToNextCondition once and then clears the flag.
    /// </summary>
    private bool _isAlreadyProcessedTextBoxEnter;

    public ExpenseKindSelectConditionView()
    {
      this.InitializeComponent();
      // Each instance gets its own group names, so the two radio pairs stay independent of each
      // other and of the pairs in any other instance of this view under the same root.
      var groupName1 = Guid.NewGuid().ToString();
      var groupName2 = Guid.NewGuid().ToString();
      this.rdoExpenseKindLearning.GroupName = groupName1;
      this.rdoExpenseKindClear.GroupName = groupName1;
      this.rdoExpenseKindUseRecommend.GroupName = groupName2;
      this.rdoExpenseKindNotUseRecommend.GroupName = groupName2;
      this.DataContextChanged += this.ExpenseKindSelectConditionView_DataContextChanged;
      this._isAlreadyProcessedTextBoxEnter = false;
    }

    #region Events

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      if (this.ViewModel != null)
      {
        // Selects the first visible root condition, or null when none is visible, and focuses the
        // root list; a SelectedIndex of -1 is treated as row 0 by SetFocusOnListBoxItem.
        this.ViewModel.RpSelectedRootCondition.Value = this.ViewModel.RootConditions.FirstOrDefault(x => x.RpIsVisible.Value);
        SetFocusOnListBoxItem(this.CtlRootConditions, this.CtlRootConditions.SelectedIndex);
      }
    }

    private void ExpenseKindSelectConditionView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (e.OldValue is Panels.ExpenseKindSettingPanel.ViewModel.ExpenseKindSettingCoreViewModel oldViewModel)
      {
        oldViewModel.HierarchyConditions.CollectionChanged -= this.RpHierarchyConditionListBoxs_CollectionChanged;
        this.gdLowerConditions.Children.Clear();
        this.gdLowerConditions.ColumnDefinitions.Clear();
      }

      if (this.ViewModel != null)
      {
        foreach (var x in this.ViewModel.HierarchyConditions)
        {
          this.AddConditionColumn(x);
        }

        this.ViewModel.HierarchyConditions.CollectionChanged += this.RpHierarchyConditionListBoxs_CollectionChanged;
      }
    }

    /// <summary>
    /// Null while the DataContext is of another type.
    /// </summary>
    private Panels.ExpenseKindSettingPanel.ViewModel.ExpenseKindSettingCoreViewModel ViewModel => this.DataContext as Panels.ExpenseKindSettingPanel.ViewModel.ExpenseKindSettingCoreViewModel;

    private void RpHierarchyConditionListBoxs_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
          {
            foreach (Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.ViewModels.ConditionListBoxViewModel item in e.NewItems)
            {
              // Each added condition gets a list box and a splitter at the end of the grid, and
              // the view scrolls right so the newest list is visible.
              this.AddConditionColumn(item);
              this.scLowerConditins.ScrollToRightEnd();
            }

            break;
          }

        case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
          {
            // Drops the last list box and splitter and the two columns in front of the trailing
            // filler column; with five columns it removes columns 2 and 3 and keeps column 4. Only
            // the end of the hierarchy is taken off, whatever index was removed, so removals are
            // expected to come from the end one item at a time.
            this.gdLowerConditions.Children.RemoveRange(this.gdLowerConditions.Children.Count - 2, 2);
            this.gdLowerConditions.ColumnDefinitions.RemoveRange(this.gdLowerConditions.ColumnDefinitions.Count - 3, 2);
            break;
          }

        case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
          {
            // Clearing also removes the filler column; the next AddConditionColumn recreates it
            // because the column count is then zero.
            this.gdLowerConditions.Children.Clear();
            this.gdLowerConditions.ColumnDefinitions.Clear();
            break;
          }

        case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
        case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
        default:
          {
            // Replace and Move have no matching grid update, so they throw.
            throw new NotSupportedException();
          }
      }
    }

    private void AddConditionColumn(Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.ViewModels.ConditionListBoxViewModel item)
    {
      var grdLowerConditions = this.gdLowerConditions;
      // An empty grid first gets one filler column that always stays last; new columns are
      // inserted in front of it.
      if (grdLowerConditions.ColumnDefinitions.Count == 0)
      {
        grdLowerConditions.ColumnDefinitions.Add(new ColumnDefinition());
      }

      // For the first item the filler makes the count 1, this insert makes it 2 and the list box
      // goes to column 0; the splitter insert makes it 3 with the splitter in column 1. A second
      // item lands in columns 2 and 3, leaving the filler in column 4.
      grdLowerConditions.ColumnDefinitions.Insert(grdLowerConditions.ColumnDefinitions.Count - 1, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
      var listBox = this.CreateListBox(item);
      grdLowerConditions.Children.Add(listBox);

      grdLowerConditions.ColumnDefinitions.Insert(grdLowerConditions.ColumnDefinitions.Count - 1, new ColumnDefinition { Width = new GridLength(1) });
      var splitter = this.CreateSplitter();
      grdLowerConditions.Children.Add(splitter);
    }

    private Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView CreateListBox(Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.ViewModels.ConditionListBoxViewModel item)
    {
      var listBox = new Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView();
      // After the insert in AddConditionColumn, the new column is the one just before the filler,
      // hence Count - 2.
      listBox.SetValue(Grid.ColumnProperty, this.gdLowerConditions.ColumnDefinitions.Count - 2);
      listBox.DataContext = item;
      listBox.MouseLeftButtonUp += this.ListBox_MouseLeftButtonUp;
      listBox.MouseRightButtonUp += this.ListBox_MouseLeftButtonUp;
      listBox.TextBox_EnterPressed += this.ListBox_TextBox_EnterPressed;
      listBox.KeyDown += this.ListBoxSecondaryKeyDown;

      return listBox;
    }

    private GridSplitter CreateSplitter()
    {
      var splitter = new GridSplitter() { Focusable = false, Width = 1, VerticalAlignment = VerticalAlignment.Stretch, HorizontalAlignment = HorizontalAlignment.Center, Background = Brushes.DarkGray };
      splitter.SetValue(Grid.ColumnProperty, this.gdLowerConditions.ColumnDefinitions.Count - 2);
      return splitter;
    }

    private void ListBox_TextBox_EnterPressed(object sender, KeyEventArgs e)
    {
      // The sender must be a DoubleEditBox, otherwise InvalidCastException is thrown; its
      // DataContext is the list item whose value was entered.
      var item = (sender as DoubleEditBox ?? throw new InvalidCastException()).DataContext as Panels.ExpenseKindSettingPanel.ViewModel.ConditionListItemViewModel;
      this.ViewModel.MoveToNextConditionByEnterPressed(item);
      this._isAlreadyProcessedTextBoxEnter = true;
    }

    private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      if (this.gdLowerConditions.Children.Count == 0)
      { 
        return;
      }

      int senderIndex = this.gdLowerConditions.Children.IndexOf(sender as UIElement);
      if (senderIndex == -1)
      {
        return;
      }

      var listBoxSecondItem = (this.gdLowerConditions.Children[senderIndex] as Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView).ListBoxSecondItems.SelectedItem as Panels.ExpenseKindSettingPanel.ViewModel.ConditionListItemViewModel;
      if (listBoxSecondItem != null)
      {
        if (listBoxSecondItem.HasChild)
        {
          // Children of a level-L item are in the list box at child index L·2 because splitters
          // fill the odd indices; a level 1 item in the first list (child 0) opens the list at
          // child 2.
          var listBox = (Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView)this.gdLowerConditions.Children[listBoxSecondItem.Level * 2];
          this.SetFocusOnListBoxItem(listBox.ListBoxSecondItems, listBox.ListBoxSecondItems.SelectedIndex);
        }
        else
        {
          // A leaf item ends the branch: the view model advances from it, and focus returns to the
          // root list at DisplayOrder minus one, which treats DisplayOrder as a 1-based row.
          var listBoxViewModel = (sender as Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView).DataContext as Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.ViewModels.ConditionListBoxViewModel;
          if (listBoxViewModel.RpSelectedItem.Value != null)
          {
            this.ViewModel.MoveToNextCondition(listBoxViewModel.RpSelectedItem.Value);
          }

          e.Handled = true;

          this.SetFocusOnListBoxItem(this.CtlRootConditions, (int)this.ViewModel.RpSelectedRootCondition.Value.DisplayOrder - 1);
          this.UpdateWindow();
        }
      }
    }

    private void MenuIcon_Click(object sender, RoutedEventArgs e)
    {
      this.popup1.IsOpen = !this.popup1.IsOpen;
    }

    private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var listBox = sender as ListBox;

      if (listBox != null && listBox.SelectedItem != null)
      {
        listBox.ScrollIntoView(listBox.SelectedItem);
      }
    }

    /// <summary>親から登録更新ボタンのショートカットキーを設定</summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Control_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        // Takes the input type of the last selected condition of the current root; if any link of
        // that chain is null, the enum's default value is compared instead.
        var selectedInputType = (this.ViewModel?.RpSelectedRootCondition.Value?.SelectedConditions.LastOrDefault()?.InputType.Type).GetValueOrDefault();
        // Confirmation runs only when that condition is not a typed input, so Enter on an input
        // condition does not trigger it; the event is left unhandled.
        if (this.ViewModel != null && selectedInputType != Panels.ExpenseKindSettingPanel.Types.ExpenseKindConditionInputType.Types.Input && this.ViewModel.RcMoveToConfirm.CanExecute())
        {
          this.ViewModel.RcMoveToConfirm.Execute();
        }
      }
    }

    private void ListBoxPrimaryKeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Enter:
        case Key.Right:
          {
            // Enter or Right in the root list moves focus to the first lower list. It keeps that
            // list's selection or, when it has none, uses the first enabled and visible item.
            if (this.gdLowerConditions.Children.Count > 0)
            {
              var listBoxView = (Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView)this.gdLowerConditions.Children[0];
              int index = listBoxView.ListBoxSecondItems.SelectedIndex;
              if (index == -1)
              {
                index = this.GetHierarchyConditionFirstIndex();
              }

              this.SetFocusOnListBoxItem(listBoxView.ListBoxSecondItems, index);
            }
            break;
          }
      }
    }

    private void ListBoxSecondaryKeyDown(object sender, KeyEventArgs e)
    {
      switch (e.Key)
      {
        case Key.Enter:
        case Key.Right:
          {
            var viewModel = (sender as Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView).DataContext as Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.ViewModels.ConditionListBoxViewModel;
            e.Handled = true;

            // The sender must be one of the grid children, since an index of -1 would throw on the
            // next line.
            var customSenderIndex = this.gdLowerConditions.Children.IndexOf(sender as UIElement);
            var customSender = (Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView)this.gdLowerConditions.Children[customSenderIndex];
            var customSenderSelected = customSender.ListBoxSecondItems.SelectedItem as Panels.ExpenseKindSettingPanel.ViewModel.ConditionListItemViewModel;
            if (customSenderSelected != null)
            {
              if (customSenderSelected.HasChild)
              {
                // As in the click handler, a parent item only moves focus to the list at child
                // Level·2; nothing is advanced.
                var nextListBox = (Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView)this.gdLowerConditions.Children[customSenderSelected.Level * 2];
                this.SetFocusOnListBoxItem(nextListBox.ListBoxSecondItems, nextListBox.ListBoxSecondItems.SelectedIndex);
                this.UpdateWindow();
                break;
              }

              // A leaf advances the view model unless the text box's Enter already did so; the
              // flag is cleared either way.
              if (!this._isAlreadyProcessedTextBoxEnter && viewModel.RpSelectedItem.Value != null)
              {
                this.ViewModel.MoveToNextCondition(viewModel.RpSelectedItem.Value);
              }

              this._isAlreadyProcessedTextBoxEnter = false;
              // Focus returns to the root list at the selected root condition's row. The flush
              // then lets any lists rebuilt by MoveToNextCondition get containers before the first
              // lower list is focused.
              this.SetFocusOnListBoxItem(this.CtlRootConditions, (int)this.ViewModel.RpSelectedRootCondition.Value.DisplayOrder - 1);
              this.UpdateWindow();

              if (this.gdLowerConditions.Children.Count > 0)
              {
                var childListBox = (Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView)this.gdLowerConditions.Children[0];
                if (childListBox.ListBoxSecondItems.SelectedIndex == -1)
                {
                  // A first lower list with no selection gets the first enabled and visible item
                  // selected before it is focused.
                  childListBox.ListBoxSecondItems.SelectedIndex = this.GetHierarchyConditionFirstIndex();
                }

                this.SetFocusOnListBoxItem(childListBox.ListBoxSecondItems, childListBox.ListBoxSecondItems.SelectedIndex);
                this.UpdateWindow();
              }
            }

            break;
          }

        case Key.Left:
          {
            e.Handled = true;

            var idx = this.gdLowerConditions.Children.IndexOf(sender as UIElement);
            var sendListView = (Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView)this.gdLowerConditions.Children[idx];
            var selectedItem = (Panels.ExpenseKindSettingPanel.ViewModel.ConditionListItemViewModel)sendListView.ListBoxSecondItems.SelectedItem;
            // Items at level 2 or deeper step back to the previous list box, two children back
            // past its splitter; level 1 items return to the root list.
            if (selectedItem != null ? selectedItem.Level >= 2 : idx >= 2)
            {
              var prevListBox = (Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views.ConditionListBoxView)this.gdLowerConditions.Children[idx - 2];
              this.SetFocusOnListBoxItem(prevListBox.ListBoxSecondItems, prevListBox.ListBoxSecondItems.SelectedIndex);
            }
            else
            {
              this.SetFocusOnListBoxItem(this.CtlRootConditions, this.CtlRootConditions.SelectedIndex);
            }

            this.UpdateWindow();

            break;
          }
      }
    }

    #endregion Events

    #region Method

    private int GetHierarchyConditionFirstIndex()
    {
      // Only the first hierarchy list is searched, so HierarchyConditions must not be empty.
      var conditionListBoxItem = this.ViewModel.HierarchyConditions[0].RpItems.FirstOrDefault(item => item.RpIsEnabled.Value && item.RpIsVisible.Value);
      // ConditionItemCode is parsed as a 1-based row, so "3" gives index 2. A non-numeric code
      // makes int.Parse throw FormatException, and when no item is enabled and visible the result
      // is 0.
      return conditionListBoxItem == null ? 0 : int.Parse(conditionListBoxItem.ConditionItemCode) - 1;
    }

    private void SetFocusOnListBoxItem(ListBox listBox, int index)
    {
      index = index != -1 ? index : 0;
      // ContainerFromIndex returns null when the row has no generated container yet, for example
      // before layout or while virtualized; then nothing is focused or selected.
      if (listBox.ItemContainerGenerator.ContainerFromIndex(index) is ListBoxItem item)
      {
        item.Focus();
        listBox.SelectedItem = listBox.Items[index];
      }
    }

    private void UpdateWindow()
    {
      // Runs a nested dispatcher loop that ends when this Background-priority callback runs. All
      // pending work of higher priority, such as layout, rendering and data binding, is processed
      // before the method returns, so containers for newly shown lists exist before focus moves to
      // them.
      var frame = new DispatcherFrame();
      var dispacther = Dispatcher.CurrentDispatcher;
      var optCallback = new DispatcherOperationCallback((obj) =>
      {
        var step = obj as DispatcherFrame;
        step.Continue = false;
        return null;
      });
      dispacther.BeginInvoke(DispatcherPriority.Background, optCallback, frame);
      Dispatcher.PushFrame(frame);
    }

    #endregion Method

    #region implements for IDisposable

    public void Dispose()
    {
      if (this.ViewModel != null)
      {
        this.ViewModel.HierarchyConditions.CollectionChanged -= this.RpHierarchyConditionListBoxs_CollectionChanged;
      }

      if (this.gdLowerConditions.Children.Count > 0)
      {
        // Children are removed from the end so earlier indices stay valid, and each one that
        // implements IDisposable is disposed before it is removed.
        for (var i = this.gdLowerConditions.Children.Count - 1; i >= 0; i--)
        {
          (this.gdLowerConditions.Children[i] as IDisposable)?.Dispose();
          this.gdLowerConditions.Children.RemoveAt(i);
        }
      }
    }

    #endregion implements for IDisposable
  }
}
