/*
 * Picks the data template for a row's code and name cell from the row view model's type, and for
 * sundry expense rows from their process type, then looks the template up by resource key from the
 * container.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Pages.Stack.Common;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Pages.ReportStack.ClassificationType.View
{
    public class CodeNameTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            // Cases are tried in order, so a sundry expense row of the Expense type uses the unit
            // price template and any other sundry expense row uses the rate template. Unmatched
            // rows get CodeNameTemplate.
            var type = item switch
            {
                MemoStackNodeViewModel m => "MemoCodeNameTemplate",
                SundryExpenseStackNodeViewModel n when n.RpSundryExpenseProcessType.Value == SundryExpenseProcessType.Expense => "SystemUnitPriceCodeNameTemplate",
                SundryExpenseStackNodeViewModel n => "SystemUnitPriceRateCodeNameTemplate",
                RateDetailStackNodeViewModel m => "SystemUnitPriceRateCodeNameTemplate",
                SystemUnitPriceStackNodeViewModel m => "SystemUnitPriceCodeNameTemplate",
                _ => "CodeNameTemplate"
            };

            return (container as FrameworkElement)!.FindResource(type) as DataTemplate;
        }
    }
}
