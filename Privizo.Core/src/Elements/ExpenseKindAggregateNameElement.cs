/*
 * Holds an expense kind aggregate name, which NameBaseElement rejects when null but accepts at any
 * length.
 */
using Privizo.Core.Elements;

namespace Privizo.Core.Elements
{
    public class ExpenseKindAggregateNameElement : NameBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregateNameElement() { }

        public ExpenseKindAggregateNameElement(string value) : base(value)
        {
        }
    }
}
