/*
 * Creates the home tree view with its own HomeViewModel and scrolls the selected node into view on
 * first load. On each right-button release it attaches or removes a context menu according to the
 * clicked node's stack type.
 */
using System.Windows.Controls;
using Privizo.Common;
using System.Windows.Input;
using Privizo.Pages.Home.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Pages.Home.View
{
    /// <summary>
    /// HomeView.xaml の相互作用ロジック
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
            DataContext = new HomeViewModel();
            CtlTreeListView.Loaded += CtlTreeListView_Loaded;
        }

        private void CtlTreeListView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unsubscribing first makes the scroll run only on the first Loaded.
            CtlTreeListView.Loaded -= CtlTreeListView_Loaded;
            CtlTreeListView.ScrollIntoView(CtlTreeListView.SelectedItem);
        }

        private void TreeListViewItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var treeListViewItem = sender as ActiproSoftware.Windows.Controls.Grids.TreeListViewItem;
            var stackNode = treeListViewItem.Content as StackNodeViewModel;

            switch (stackNode.RpStackType.Value)
            {
                case StackType.Root:
                case StackType.ExpenseItem:
                case StackType.ConstructionPackageDetails:
                    treeListViewItem.ContextMenu = null;
                    break;
                default:
                    // Other nodes share the single ContextMenu resource instance, given a fresh
                    // ContextMenuViewModel for the clicked node each time so the menu acts on that
                    // node.
                    treeListViewItem.ContextMenu = Resources["ContextMenu"] as ContextMenu;
                    treeListViewItem.ContextMenu.DataContext = new ContextMenuViewModel(stackNode);
                    break;
            }
        }
    }
}
