/*
 * Unit-price type of a basic unit price (the master's UnitPriceType column: 0 standard, 1
 * estimated). An estimated price is a reference price whose names come from the price table's
 * constitution row.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.ManagementCodes
{
    /// <summary>
    /// 相対単価区分
    /// </summary>
    public enum RelativeUnitPriceType
    {
        参照 = 1,
    }
}
