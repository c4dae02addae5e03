/*
 * Holds the package's standard unit price together with an adjustment numerator and denominator.
 * Each is parsed from a string when the object is constructed and stays fixed afterwards. The
 * price falls back to 0 and the adjustment terms to 1 whenever parsing fails, so the default
 * fraction is 1/1.
 */
namespace Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice.CalculationEntities
{
    public sealed class ConstructionPackageDetailStandardUnitPriceCalculationEntity
    {
        /// <summary>標準単価(円)</summary>
        public decimal StandardUnitPrice { get; private set; }

        /// <summary>補正分子</summary>
        public decimal AdjustmentNumerator { get; private set; }

        /// <summary>補正分母</summary>
        public decimal AdjustmentDenominator { get; private set; }

        public ConstructionPackageDetailStandardUnitPriceCalculationEntity()
        {
            StandardUnitPrice = 0;
            // 1/1 is the neutral adjustment used when none is given.
            AdjustmentNumerator = 1;
            AdjustmentDenominator = 1;
        }

        /// <summary>
        /// 補正無しのコンストラクタ
        /// </summary>
        /// <param name="standardUnitPrice">標準単価</param>
        public ConstructionPackageDetailStandardUnitPriceCalculationEntity(string standardUnitPrice)
        {
            // Unparsable price text yields 0; for example, "abc" gives a StandardUnitPrice of 0
            // with an adjustment of 1/1.
            StandardUnitPrice = ConvertToDecimal(standardUnitPrice);

            AdjustmentNumerator = 1;
            AdjustmentDenominator = 1;
        }

        /// <summary>
        /// 補正ありのコンストラクタ
        /// </summary>
        /// <param name="standardUnitPrice">標準単価</param>
        /// <param name="adjustmentNumerator">補正分子</param>
        /// <param name="adjustmentDenominator">補正分母</param>
        public ConstructionPackageDetailStandardUnitPriceCalculationEntity(string standardUnitPrice, string adjustmentNumerator, string adjustmentDenominator)
        {
            StandardUnitPrice = ConvertToDecimal(standardUnitPrice);
            AdjustmentNumerator = ConvertToDecimal(adjustmentNumerator, 1);
            AdjustmentDenominator = ConvertToDecimal(adjustmentDenominator, 1);
        }

        /// <summary>
        /// Parses with decimal.TryParse. On failure, including null, it returns nullValue, which is
        /// 0 unless the caller passes 1.
        /// </summary>
        private decimal ConvertToDecimal(string value, decimal nullValue = 0)
        {
            return decimal.TryParse(value, out var convertedValue) ? convertedValue : nullValue;
        }
    }
}
