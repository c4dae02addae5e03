/*
 * Which figure of a price table a calculation gives: the primary one, rounded by the data's
 * settings, with corrections, or as an input of the basic-unit-price aggregate.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator
{
    /// <summary>
    /// 価格表計算種別
    /// </summary>
    public enum PriceTableCalculationType
    {
        Primary,
        DataRounded,
        CorrectionAndRounded,
        CorrectionAndDataRounded,
        RoundedBasicUnitPriceAggregate,
        DataRoundedBasicUnitPriceAggregate,
        NotRoundedBasicUnitPriceAggregate,
    }
}
