/*
 * How a coefficient is rounded: the primary value, normal rounding, or market-unit-price rounding.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator
{
    /// <summary>
    /// 係数丸め計算種別
    /// </summary>
    public enum CoefficientRoundCalculationType
    {
        Primary,
        Normal,
        MarketUnitPrice,
    }
}
