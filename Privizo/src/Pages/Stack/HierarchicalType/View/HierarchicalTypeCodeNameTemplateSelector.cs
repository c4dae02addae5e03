/*
 * Chooses the code/name cell template for each tree entry by its view model type. Memo, rate-style
 * and system unit price entries get their own templates, and everything else gets the general one.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Common;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Pages.Stack.HierarchicalType.View
{
    class HierarchicalTypeCodeNameTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate CodeNameTemplate { get; set; }

        public DataTemplate MemoCodeNameTemplate { get; set; }

        public DataTemplate SystemUnitPriceCodeNameTemplate { get; set; }

        public DataTemplate SystemUnitPriceRateCodeNameTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var node = item as StackNodeViewModel;
            // Cases are tried in order. Sundry expenses in Rate or RateRound mode take the rate
            // template, other sundry modes fall to later cases, and null or non-node items get
            // CodeNameTemplate.
            switch (node)
            {
                case MemoStackNodeViewModel _:
                    return MemoCodeNameTemplate;
                case SundryExpenseStackNodeViewModel sundry when sundry.RpSundryExpenseProcessType.Value == SundryExpenseProcessType.Rate ||
                                                                 sundry.RpSundryExpenseProcessType.Value == SundryExpenseProcessType.RateRound:
                    return SystemUnitPriceRateCodeNameTemplate;
                case RateDetailStackNodeViewModel details:
                    return SystemUnitPriceRateCodeNameTemplate;
                case SystemUnitPriceStackNodeViewModel _:
                    return SystemUnitPriceCodeNameTemplate;
                default:
                    return CodeNameTemplate;
            }
        }
    }
}
