/*
 * Holds an expense kind item name; NameBaseElement rejects null and nothing else.
 */
namespace Privizo.Core.Elements
{
    public sealed class ExpenseKindItemNameElement : NameBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindItemNameElement() { }

        public ExpenseKindItemNameElement(string value) : base(value)
        {

        }
    }
}
