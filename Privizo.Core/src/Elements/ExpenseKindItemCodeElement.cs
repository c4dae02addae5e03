/*
 * Sealed wrapper for an expense kind item code that relies on VariableCodeBaseElement for any
 * checks.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableCode
    public sealed class ExpenseKindItemCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindItemCodeElement() { }

        public ExpenseKindItemCodeElement(string value) : base(value)
        {

        }
    }
}
