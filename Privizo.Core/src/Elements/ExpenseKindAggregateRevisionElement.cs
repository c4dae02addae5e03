/*
 * Holds an expense kind aggregate revision as a short, with any checks left to
 * RevisionBaseElement.
 */
namespace Privizo.Core.Elements
{
    public sealed class ExpenseKindAggregateRevisionElement : RevisionBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregateRevisionElement() { }

        public ExpenseKindAggregateRevisionElement(short value) : base(value)
        {

        }
    }
}
