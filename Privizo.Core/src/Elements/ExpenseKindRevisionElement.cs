/*
 * Holds an expense kind revision number as a short, deferring any checks to RevisionBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableRevision
    public sealed class ExpenseKindRevisionElement : RevisionBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindRevisionElement() { }

        public ExpenseKindRevisionElement(short value) : base(value)
        {

        }
    }
}
