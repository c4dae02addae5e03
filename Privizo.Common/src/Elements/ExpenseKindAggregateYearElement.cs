/*
 * Holds an expense aggregate's year as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 経費集計の年です。
    /// </summary>
    public class ExpenseKindAggregateYearElement : StringValueBaseElement
    {
        public ExpenseKindAggregateYearElement() { }
        public ExpenseKindAggregateYearElement(string value) : base(value) { }
    }
}
