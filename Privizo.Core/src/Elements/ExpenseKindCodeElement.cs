/*
 * Wraps an expense kind code string, with any validation left to VariableCodeBaseElement and
 * nothing added here.
 */
namespace Privizo.Core.Elements
{
    /// <summary>
    /// 区分[DataBase用]
    /// VariableCode
    /// </summary>
    public class ExpenseKindCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindCodeElement() { }

        public ExpenseKindCodeElement(string value) : base(value)
        {
        }
    }
}
