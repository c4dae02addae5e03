/*
 * Chooses the code-and-name template for a price table row. Only PriceTableDetailViewModel items
 * get special handling. The stack type is checked first, so Memo and RateDetail rows get their own
 * templates even when they are sundry expenses. After that, sundry-expense rows are matched by
 * process type. Any other item, and any process type that matches no case, falls back to
 * NormalCodeNameTemplate.
 */
using System.Windows;
using System.Windows.Controls;

using Prism.Mvvm;
using Privizo.Types;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;

namespace Privizo.Function.DaikaHyouSentaku.View
{

    class DaikaMeisaiCodeNameTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These templates are assigned from XAML, and a case whose template is left unset returns
        /// null.
        /// </summary>
        public DataTemplate NormalCodeNameTemplate { get; set; }
        public DataTemplate SundryExpenseRoundCodeNameTemplate { get; set; }
        public DataTemplate SundryExpenseRateCodeNameTemplate { get; set; }
        public DataTemplate MemoCodeNameTemplate { get; set; }
        public DataTemplate RateDetailCodeNameTemplate { get; set; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PriceTableDetailViewModel pricetabledetailvm)
            {
                switch (pricetabledetailvm.RpStackType.Value)
                {
                    case StackType.Memo:
                        {
                            return MemoCodeNameTemplate;
                        }
                    case StackType.RateDetail:
                        {
                            return RateDetailCodeNameTemplate;
                        }
                }
                // For example, a sundry-expense row whose process type is CalcRateKind gets the
                // same rate template as SundryExpenseRate.
                if (pricetabledetailvm.IsSundryExpense)
                {
                    switch (pricetabledetailvm.RpSundryExpenseProcessType.Value)
                    {
                        case SundryExpenseProcessType.RoundKind:
                            {
                                return SundryExpenseRoundCodeNameTemplate;
                            }
                        case SundryExpenseProcessType.SundryExpenseRate:
                        case SundryExpenseProcessType.CalcRateKind:
                            {
                                return SundryExpenseRateCodeNameTemplate;
                            }
                    }
                }
            }

            return NormalCodeNameTemplate;
        }

    }
}
