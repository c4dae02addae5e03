/*
 * Holds an expense kind month string that must be exactly two characters when built from a value.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableMonth
    public sealed class ExpenseKindMonthElement : MonthBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindMonthElement() { }

        public ExpenseKindMonthElement(string value) : base(value)
        {

        }
    }
}
