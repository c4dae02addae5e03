/*
 * Holds one component row of a construction package for the estimate unit price calculation: a
 * constitution rate, a standard and an estimate area unit price, and an adjustment numerator and
 * denominator. Every value arrives as a string and is parsed once in a constructor through
 * ConvertToDecimal. After that, the private setters keep the instance fixed. Text that does not
 * parse becomes 0 for the rate and the prices and 1 for the adjustment terms, so a missing
 * adjustment always reads as 1/1.
 */
namespace Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice.CalculationEntities
{
    public sealed class ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity
    {
        /// <summary>構成比(%)</summary>
        public decimal ConstitutionRate { get; private set; }

        /// <summary>標準地域単価(円)</summary>
        public decimal StandardAreaUnitPrice { get; private set; }

        /// <summary>見積地域単価(円)</summary>
        public decimal EstimateAreaUnitPrice { get; private set; }

        /// <summary>補正分子</summary>
        public decimal AdjustmentNumerator { get; private set; }

        /// <summary>補正分母</summary>
        public decimal AdjustmentDenominator { get; private set; }

        public ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity()
        {
            ConstitutionRate = 0;
            StandardAreaUnitPrice = 0;
            EstimateAreaUnitPrice = 0;
            // The adjustment pair starts at 1/1 rather than 0/0, a ratio that leaves any value it
            // scales unchanged.
            AdjustmentNumerator = 1;
            AdjustmentDenominator = 1;
        }

        /// <summary>
        /// 補正無しのコンストラクタ
        /// </summary>
        /// <param name="constitutionRate">構成比</param>
        /// <param name="standardAreaUnitPrice">標準地域単価</param>
        /// <param name="estimateAreaUnitPrice">見積地域単価</param>
        public ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity(string constitutionRate, string standardAreaUnitPrice, string estimateAreaUnitPrice)
        {
            ConstitutionRate = ConvertToDecimal(constitutionRate);
            StandardAreaUnitPrice = ConvertToDecimal(standardAreaUnitPrice);
            EstimateAreaUnitPrice = ConvertToDecimal(estimateAreaUnitPrice);

            AdjustmentNumerator = 1;
            AdjustmentDenominator = 1;
        }

        /// <summary>
        /// 補正ありのコンストラクタ
        /// </summary>
        /// <param name="constitutionRate">構成比</param>
        /// <param name="standardAreaUnitPrice">標準地域単価</param>
        /// <param name="estimateAreaUnitPrice">見積地域単価</param>
        /// <param name="adjustmentNumerator">補正分子</param>
        /// <param name="adjustmentDenominator">補正分母</param>
        public ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity(string constitutionRate, string standardAreaUnitPrice, string estimateAreaUnitPrice, string adjustmentNumerator, string adjustmentDenominator)
        {
            ConstitutionRate = ConvertToDecimal(constitutionRate);
            StandardAreaUnitPrice = ConvertToDecimal(standardAreaUnitPrice);
            EstimateAreaUnitPrice = ConvertToDecimal(estimateAreaUnitPrice);
            // Passing 1 as the fallback makes an unparsable numerator or denominator yield 1
            // instead of 0, so bad input never produces a zero denominator.
            AdjustmentNumerator = ConvertToDecimal(adjustmentNumerator, 1);
            AdjustmentDenominator = ConvertToDecimal(adjustmentDenominator, 1);
        }

        /// <summary>
        /// decimal.TryParse reads the text with current-culture number rules. Null or text such as
        /// "abc" fails and nullValue is returned, while "1500" gives 1500.
        /// </summary>
        private decimal ConvertToDecimal(string value, decimal nullValue = 0)
        {
            return decimal.TryParse(value, out var convertedValue) ? convertedValue : nullValue;
        }
    }
}
