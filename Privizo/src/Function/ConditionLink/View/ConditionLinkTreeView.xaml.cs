/*
 * Code-behind for a tree panel that copies the tree's selection one way into the edit view model's
 * reactive selection property, with no flow back into the tree.
 */
using Privizo.Function.ConditionLink.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.ConditionLink.View
{
    /// <summary>
    /// ConditionLinkTreeView.xaml の相互作用ロジック
    /// </summary>
    public partial class ConditionLinkTreeView : UserControl
    {
        public ConditionLinkTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The XAML subscribes this handler to the TreeView's SelectedItemChanged event.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if (base.DataContext is ConditionLinkEditViewModel viewModel)
            {
                if (sender is TreeView tree)
                {
                    // A null selection, or one of another type, is ignored, so RpSelectedTreeItem
                    // keeps its previous item.
                    if (tree.SelectedItem is ConditionLinkTreeItemViewModel item)
                    {    
                        viewModel.RpSelectedTreeItem.Value = item;
                    }
                }
            }
        }
    }
}
