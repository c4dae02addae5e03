/*
 * Picks the code/name column template for a tree item by node kind from four templates set as
 * properties. Memo nodes get MemoCodeNameTemplate. System unit price nodes, and sundry expense
 * nodes whose process type is the enum default, share SystemUnitPriceCodeNameTemplate. Other
 * sundry expense nodes and rate detail nodes get the rate template, and anything else, including
 * null, gets CodeNameTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Pages.Stack.ClassificationType.View
{
    class ClassificationTypeCodeNameTemplateSelector : DataTemplateSelector
    {
        #region Public Properties

        public DataTemplate CodeNameTemplate
        {
            get;
            set;
        }

        public DataTemplate MemoCodeNameTemplate
        {
            get;
            set;
        }

        public DataTemplate SystemUnitPriceRateCodeNameTemplate
        {
            get;
            set;
        }

        public DataTemplate SystemUnitPriceCodeNameTemplate
        {
            get;
            set;
        }

        #endregion

        #region DataTemplate Method

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Cases are tested top to bottom and the first match wins, so a type that derives from
            // a type listed earlier takes the earlier template.
            switch (item)
            {
                case MemoStackNodeViewModel _:
                    return MemoCodeNameTemplate;
                // This guarded case must come before the unguarded sundry case below; otherwise
                // default-process sundry expense nodes would get the rate template.
                case SundryExpenseStackNodeViewModel sundryExpense when
                    sundryExpense.RpSundryExpenseProcessType.Value == default(Types.SundryExpenseProcessType):
                    return SystemUnitPriceCodeNameTemplate;
                case SundryExpenseStackNodeViewModel _:
                case RateDetailStackNodeViewModel _:
                    return SystemUnitPriceRateCodeNameTemplate;
                case SystemUnitPriceStackNodeViewModel _:
                    return SystemUnitPriceCodeNameTemplate;
                default:
                    return CodeNameTemplate;
            }
        }

        #endregion

    }
}
