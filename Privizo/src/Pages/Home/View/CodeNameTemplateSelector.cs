/*
 * Chooses a tree row's data template by node kind and looks it up by key in the container's
 * resources. Rate-detail nodes and sundry-expense nodes processed as a rate get the rate template,
 * and expense-item nodes get their own. Everything else, including non-node items, gets the plain
 * code-name template.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;


namespace Privizo.Pages.Home.View
{
    public class CodeNameTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            string resourceName = "CodeNameTemplate";

            if (item is StackNodeViewModel node)
            {
                switch (node)
                {
                    // Case order matters: any node whose stack type is RateDetail matches here
                    // first, even a sundry-expense or expense-item subclass.
                    case StackNodeViewModel expenseItem when expenseItem.RpStackType.Value == StackType.RateDetail:
                        resourceName = "CodeNameRateTemplate";
                        break;

                    case SundryExpenseStackNodeViewModel p:
                        if (p.RpSundryExpenseProcessType.Value == SundryExpenseProcessType.Rate)
                        {
                            resourceName = "CodeNameRateTemplate";
                        }
                        else
                        {
                            resourceName = "CodeNameTemplate";
                        }
                        break;
                    case ExpenseItemStackNodeViewModel p:
                        resourceName = "ExpenseItemTemplate";
                        break;

                    default:
                        resourceName = "CodeNameTemplate";
                        break;
                }
            }

            // FindResource searches upward from the container and throws if the key is absent, so
            // all three keys must be defined in an enclosing resource scope.
            var template = ((FrameworkElement)container).FindResource(resourceName);
            return template as DataTemplate;
        }
    }
}
