/*
 * Tells whether a correction origin counts as derived from a market unit price.
 */
namespace Privizo.Types
{
    /// <summary>
    /// CorrectionOriginTypeの拡張メソッド
    /// </summary>
    public static class CorrectionOriginTypeExtensions
    {

        /// <summary>
        /// この補正が市場単価派生かどうか
        /// </summary>
        /// <returns>市場単価の派生ならtrue</returns>
        public static bool IsMarketUnitPriceOrigin(this CorrectionOriginType correctionOrigin)
        {
            // The test uses ==, not HasFlag, so only the bare values 2 and 4 qualify. Combined
            // values give false: 6 does, and so does SiteClosingCorrectionForUnitPriceMaster (1 |
            // 4 = 5).
            if(
                   correctionOrigin == CorrectionOriginType.AdditionRate
                || correctionOrigin == CorrectionOriginType.Coefficient
                )
            {
                return true;
            }
            return false;
        }
    }
}
