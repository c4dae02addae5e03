/*
 * The section of the rounding settings that a node of the settings tree opens.
 */
namespace Privizo.Function.HasuuSettei.Model
{
    public enum HasuuSetteiViewType
    {
        Uchiwake,
        Bugakari,
        Kikai,
        Sekopa,
        MarketUnitPrice,
        UnitPriceCorrection,
        Sonota,
    }
}
