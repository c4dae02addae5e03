/*
 * Makes the same node-kind choice as the property-based code/name selector, but looks each
 * template up by resource key from the item container. The keyed templates must therefore be
 * defined in resources reachable from that container.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Pages.Stack.ClassificationType.View
{
    public class CodeNameTemplateSelector : DataTemplateSelector
    {
        #region DataTemplate Method

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            string templateKey;
            switch (item)
            {
                case MemoStackNodeViewModel _:
                    templateKey = "MemoCodeNameTemplate";
                    break;
                case SundryExpenseStackNodeViewModel sundryExpense when
                    sundryExpense.RpSundryExpenseProcessType.Value == default(Types.SundryExpenseProcessType):
                    templateKey = "SystemUnitPriceCodeNameTemplate";
                    break;
                case SundryExpenseStackNodeViewModel _:
                case RateDetailStackNodeViewModel _:
                    templateKey = "SystemUnitPriceRateCodeNameTemplate";
                    break;
                case SystemUnitPriceStackNodeViewModel _:
                    templateKey = "SystemUnitPriceCodeNameTemplate";
                    break;
                default:
                    templateKey = "CodeNameTemplate";
                    break;
            }

            // The cast throws if the container is not a FrameworkElement, and FindResource throws
            // if no resource has the key. A resource under the key that is not a DataTemplate
            // yields null.
            return ((FrameworkElement)container).FindResource(templateKey) as DataTemplate;
        }

        #endregion
    }
}
