/*
 * Holds an expense kind year string, deferring any checks to YearBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableYear
    public sealed class ExpenseKindYearElement : YearBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindYearElement() { }

        public ExpenseKindYearElement(string value) : base(value)
        {

        }
    }
}
