/*
 * Holds an expense kind aggregate month string, which MonthBaseElement requires to be non-null and
 * exactly two characters.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableMonth
    public sealed class ExpenseKindAggregateMonthElement : MonthBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregateMonthElement() { }

        public ExpenseKindAggregateMonthElement(string value) : base(value)
        {

        }
    }
}
