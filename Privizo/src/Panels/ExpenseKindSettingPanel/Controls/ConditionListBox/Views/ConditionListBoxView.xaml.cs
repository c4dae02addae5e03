/*
 * Code-behind for the condition list: it scrolls the selected item into view, selects an item when
 * keyboard focus enters it, and raises TextBox_EnterPressed on Enter in an edit box. On load, it
 * marks rows whose condition is selected and whose editor is visible. When focus lands on an
 * input-type item container itself, focus is passed on so that Tab reaches the editor.
 */
#pragma warning disable 1591

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.Views
{
  public partial class ConditionListBoxView : UserControl
  {
    public ConditionListBoxView()
    {
      InitializeComponent();
    }

    public event KeyEventHandler TextBox_EnterPressed;

    private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var listBox = sender as ListBox;
      if (listBox != null)
      {
        listBox.ScrollIntoView(listBox.SelectedItem);
      }
    }
    
    /// <summary>
    /// Runs in preview, before the inner edit box takes focus, so tabbing or clicking into an
    /// editor selects its row and therefore scrolls it into view.
    /// </summary>
    private void ListBoxItem_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      ((ListBoxItem)sender).IsSelected = true;
    }

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        TextBox_EnterPressed(sender, e);
      }
    }
    
    private void TextBox_Loaded(object sender, RoutedEventArgs e)
    {
      var textBox = sender as ActiproSoftware.Windows.Controls.Editors.DoubleEditBox;
      if (textBox != null)
      {
        var viewModel = textBox.DataContext as Privizo.Panels.ExpenseKindSettingPanel.ViewModel.ConditionListItemViewModel;
        if (viewModel != null)
        {
          // Both flags must be true; a selected condition whose editor is hidden is left unmarked.
          if (viewModel.IsEditItemVisible.Value && viewModel.Condition.IsSelected.Value)
          {
            viewModel.RpIsSelected.Value = true;
          }
        }
      }
    }
    
    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
    }

    private void ListBox_GotFocus(object sender, RoutedEventArgs e)
    {
      if (e.OriginalSource is ListBoxItem &&
          ((Privizo.Panels.ExpenseKindSettingPanel.ViewModel.ConditionListItemViewModel)((ListBox)sender).SelectedItem).InputType.Type
           == Privizo.Panels.ExpenseKindSettingPanel.Types.ExpenseKindConditionInputType.Types.Input)
      {
        var listBox = e.OriginalSource as UIElement;
        // Shift+Tab with either Shift key moves back; anything else, including focus by mouse,
        // moves forward.
        if (Keyboard.IsKeyDown(Key.Tab) &&
            (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
        {
          listBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
        }
        else
        {
          listBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
        e.Handled = true;
      }
    }
  }
}
