/*
 * A basic unit price an expense kind's formulas refer to, by code, with its unit price.
 */
namespace Privizo.Core.CalculationModels.ExpenseKind
{
    public class ExpenseKindBasicUnitPriceEntity
    {
        public string BasicUnitPriceCode { get; }
        public decimal UnitPrice { get; }

        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindBasicUnitPriceEntity(string basicUnitPriceCode, decimal unitPrice)
        {
            BasicUnitPriceCode = basicUnitPriceCode;
            UnitPrice = unitPrice;
        }
    }
}
