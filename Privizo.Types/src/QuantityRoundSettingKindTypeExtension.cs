/*
 * Maps a basic unit price kind to the quantity rounding kind used for it.
 */
namespace Privizo.Types
{
    /// <summary>
    /// QuantityRoundSettingKindTypeの拡張メソッド
    /// </summary>
    public static class QuantityRoundSettingKindTypeExtension
    {

        /// <summary>
        /// QuantityRoundSettingKindTypeへ変換します。
        /// </summary>
        /// <param name="value">変換元</param>
        /// <returns>QuantityRoundSettingKindType</returns>
        public static QuantityRoundSettingKindType ToQuantityRoundSettingKindType(this BasicUnitPriceType value)
        {
            // Only three kinds get their own rounding kind. MachineLoss (損料) maps to Loss, and
            // Loss (損耗費) maps to WearLoss. Aliases share these values, so Labor and Wear match
            // too; every other kind, including None, returns Other.
            switch (value)
            {
                case BasicUnitPriceType.MachineLoss:
                    return QuantityRoundSettingKindType.Loss;
                case BasicUnitPriceType.Loss:
                    return QuantityRoundSettingKindType.WearLoss;
                case BasicUnitPriceType.LaborCost:
                    return QuantityRoundSettingKindType.Labor;
            }
            return QuantityRoundSettingKindType.Other;
        }
    }
}
