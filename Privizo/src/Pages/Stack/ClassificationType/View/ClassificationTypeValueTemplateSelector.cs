/*
 * Chooses the value cell template for a tree item: memo nodes get EmptyTemplate so that no value
 * is shown, and every other item, including null or an item that is not a node, gets
 * ValueTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Pages.Stack.ClassificationType.View
{
    class ClassificationTypeValueTemplateSelector:DataTemplateSelector
    {
        #region Public Properties

        public DataTemplate ValueTemplate
        {
            get;
            set;
        }

        public DataTemplate EmptyTemplate
        {
            get;
            set;
        }

        #endregion

        #region DataTemplate Method

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var viewModel = item as BaseStackNodeViewModel;
            var stackNode = viewModel as StackNodeViewModel;
            // A failed cast leaves stackNode null, and the is test is then false, so null and
            // non-node items fall through to ValueTemplate.
            if (stackNode is MemoStackNodeViewModel)
            {
                return EmptyTemplate;
            }
            return ValueTemplate;
        }
        #endregion

    }
}
