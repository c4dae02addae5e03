/*
 * Holds an expense kind aggregate year string, with any format checks left to YearBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableYear
    public sealed class ExpenseKindAggregateYearElement : YearBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregateYearElement() { }

        public ExpenseKindAggregateYearElement(string value) : base(value)
        {

        }
    }
}
