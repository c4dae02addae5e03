/*
 * Wraps an expense kind category code string; it adds no checks of its own and leaves any to
 * VariableCodeBaseElement.
 */
namespace Privizo.Core.Elements
{

    /// <summary>
    /// 区分[DataBase用]
    /// ExpenseKindCategoryCode
    /// </summary>
    public class ExpenseKindCategoryCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindCategoryCodeElement() { }

        public ExpenseKindCategoryCodeElement(string value) : base(value)
        {
        }
    }
}
