/*
 * Holds an expense aggregate's month as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 経費集計の月です。
    /// </summary>
    public class ExpenseKindAggregateMonthElement : StringValueBaseElement
    {
        public ExpenseKindAggregateMonthElement() { }
        public ExpenseKindAggregateMonthElement(string value) : base(value) { }
    }
}
