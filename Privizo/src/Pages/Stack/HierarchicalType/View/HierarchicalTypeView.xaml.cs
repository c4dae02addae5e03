/*
 * Hosts an item-type tree in a user control that builds its own view model and scrolls the tree
 * once, on its first load. Every key down or up refreshes a view-model flag for whether Shift or
 * Ctrl is held. Delete also runs the shared Remove shortcut when deletion is allowed. Non-empty
 * selections are copied to a shared static holder, and a converter turns a node's level into a
 * negative left margin.
 */
using Privizo.Pages.Stack.Common.Behaviors;
using Privizo.Pages.Stack.HierarchicalType.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids;
using Privizo.Common;
using System.Globalization;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Entities;

namespace Privizo.Pages.Stack.HierarchicalType.View
{
    /// <summary>
    /// HierarchicalTypeView.xaml の相互作用ロジック
    /// </summary>
    public partial class HierarchicalTypeView : UserControl
    {
        public HierarchicalTypeView()
        {
            InitializeComponent();
            DataContext = new HierarchicalTypeViewModel();
            CtlTreeListView.Loaded += CtlTreeListView_Loaded;
        }

        private void CtlTreeListView_Loaded(object sender, RoutedEventArgs e)
        {
            ((FrameworkElement)sender).Loaded -= CtlTreeListView_Loaded;
            ScrollAndFocusAction.ScrollTreeListView(CtlTreeListView);
        }
        private void HierarchicalView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Refreshing the flag on both key down and key up keeps it current, so releasing Shift
            // or Ctrl also clears it.
            SetModifingState((HierarchicalTypeView)sender);
            if (e.Key == Key.Delete && StackCommonUtility.IsDeleteStack())
            {
                ShortcutCommandSingleton.Instance.Execute(ShortcutCommandType.Remove);
                // Marking the key handled in the preview stage keeps Delete from reaching the tree
                // itself.
                e.Handled = true;
            }
        }

        private void HierarchicalView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            SetModifingState((HierarchicalTypeView)sender);
        }

        private static void SetModifingState(HierarchicalTypeView view)
        {
            var viewModel = (HierarchicalTypeViewModel)view.DataContext;
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) ||
                Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                viewModel.RpIsModifyKeyPressing.Value = true;
            }
            else
            {
                viewModel.RpIsModifyKeyPressing.Value = false;
            }
        }

        private void CtlTreeListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var temp = ((TreeListView)sender).SelectedItems;
            // An empty selection leaves the previously shared list in place.
            if (temp.Count > 0)
            {
                TreeListViewExtension.TreeListViewSelectedItems = temp;
            }
        }
    }

    public class LevelToMarginConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var temp = value as StackNodeViewModel;
            if (temp != null)
            {
                var indentTopLevel = (double)System.Windows.Application.Current.Resources["TreeItemTopLevelIndent"];
                var incriment = (double)System.Windows.Application.Current.Resources["TreeItemIndentIncriment"];
                var offset = 4d;
                // With a top indent of 20 and an increment of 16, a level-2 node gets (20 - 4 + 2
                // * 16) * -1 = -48 as its left margin.
                return new System.Windows.Thickness((indentTopLevel - offset + temp.RpLevel.Value * incriment) * -1, 0, 0, 0);
            }
            else
            {
                // Items that are not stack nodes are not shifted.
                return new Thickness(0, 0, 0, 0);
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
