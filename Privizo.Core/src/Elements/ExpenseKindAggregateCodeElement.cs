/*
 * Wraps an expense kind aggregate code; any checks come from VariableCodeBaseElement, and this
 * class adds none.
 */
using Privizo.Core.Elements;

namespace Privizo.Core.Elements
{

    // 区分[DataBase用]
    // VariableCode
    public class ExpenseKindAggregateCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregateCodeElement() { }

        public ExpenseKindAggregateCodeElement(string value) : base(value)
        {
        }
    }
}
