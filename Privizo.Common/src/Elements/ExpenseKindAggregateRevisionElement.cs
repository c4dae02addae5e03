/*
 * Holds an expense aggregate's revision number as a short through ValueBaseElement<short>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 経費集計の改訂番号です。
    /// </summary>
    public class ExpenseKindAggregateRevisionElement : ValueBaseElement<short>
    {
        public ExpenseKindAggregateRevisionElement() { }
        public ExpenseKindAggregateRevisionElement(short value) : base(value) { }
    }
}
