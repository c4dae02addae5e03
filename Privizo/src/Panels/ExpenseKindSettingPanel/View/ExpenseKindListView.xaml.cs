/*
 * Code-behind for the expense kind list. It focuses CtlExpenseKinds on load, copies the tree's
 * selected node into the ExpenseKindSettingCoreViewModel in DataContext, and turns Enter into
 * RcMoveToSelectCondition. If DataContext is another type, nothing reaches the view model.
 */
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Panels.ExpenseKindSettingPanel.View
{
    /// <summary>
    /// ExpenseKindListView.xaml の相互作用ロジック
    /// </summary>
    public partial class ExpenseKindListView : UserControl
    {
        public ExpenseKindListView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CtlExpenseKinds.Focus();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vm = this.DataContext as ExpenseKindSettingCoreViewModel;
            if (vm != null)
            {
                // A cleared selection, or a node that is not a category node, sets the value to
                // null.
                vm.RpSelectedExpenseKindHierarchyCategory.Value = e.NewValue as ExpenseKindHierarchyCategoryNodeViewModel;
            }
        }

        private void Control_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var vm = this.DataContext as ExpenseKindSettingCoreViewModel;
                if (vm != null && vm.RcMoveToSelectCondition.CanExecute())
                {
                    vm.RcMoveToSelectCondition.Execute();
                }
                else
                {
                    // When the command cannot run, Enter is marked handled only for a DataGrid
                    // sender, so the grid does not act on it; other senders still receive the key.
                    if (sender is DataGrid)
                    {
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
