/*
 * Why a price table is calculated: not at all, a normal registration, or a temporary one.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 価格表計算理由種別
    /// </summary>
    public enum PriceTableCalculationReasonType
    {
        None,
        Normal,
        TemporaryRegist,
    }
}
