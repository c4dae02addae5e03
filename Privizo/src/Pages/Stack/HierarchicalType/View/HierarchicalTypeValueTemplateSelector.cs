/*
 * Picks the value cell template: memo entries get EmptyTemplate so they show no value, while every
 * other entry, including a null or non-node item, gets ValueTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Common;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Pages.Stack.HierarchicalType.View
{
    class HierarchicalTypeValueTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate ValueTemplate { get; set; }

        public DataTemplate EmptyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var node = item as StackNodeViewModel;

            switch (node)
            {
                case MemoStackNodeViewModel _: return EmptyTemplate;
                default: return ValueTemplate;
            }
        }
    }
}
