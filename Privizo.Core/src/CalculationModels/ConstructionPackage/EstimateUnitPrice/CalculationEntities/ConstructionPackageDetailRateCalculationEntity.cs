/*
 * Carries the constitution rate and an adjustment numerator and denominator for a group row of a
 * construction package, all parsed from strings. It follows the same parsing rules as the area
 * unit price entity: an unparsable rate becomes 0 and unparsable adjustment terms become 1.
 */
namespace Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice.CalculationEntities
{
    public sealed class ConstructionPackageDetailRateCalculationEntity
    {
        /// <summary>構成比(%)</summary>
        public decimal ConstitutionRate { get; private set; }

        /// <summary>補正分子</summary>
        public decimal AdjustmentNumerator { get; private set; }

        /// <summary>補正分母</summary>
        public decimal AdjustmentDenominator { get; private set; }

        public ConstructionPackageDetailRateCalculationEntity()
        {
            ConstitutionRate = 0;
            // The default adjustment is 1/1, so no scaling is implied.
            AdjustmentNumerator = 1;
            AdjustmentDenominator = 1;
        }

        /// <summary>
        /// 補正無しのコンストラクタ
        /// </summary>
        /// <param name="constitutionRate">構成比</param>
        public ConstructionPackageDetailRateCalculationEntity(string constitutionRate)
        {
            ConstitutionRate = ConvertToDecimal(constitutionRate);

            AdjustmentNumerator = 1;
            AdjustmentDenominator = 1;
        }

        /// <summary>
        /// 補正ありのコンストラクタ
        /// </summary>
        /// <param name="constitutionRate">構成比</param>
        /// <param name="adjustmentNumerator">補正分子</param>
        /// <param name="adjustmentDenominator">補正分母</param>
        public ConstructionPackageDetailRateCalculationEntity(string constitutionRate, string adjustmentNumerator, string adjustmentDenominator)
        {
            ConstitutionRate = ConvertToDecimal(constitutionRate);
            // The fallback of 1 keeps a blank or non-numeric adjustment from becoming 0 in either
            // term.
            AdjustmentNumerator = ConvertToDecimal(adjustmentNumerator, 1);
            AdjustmentDenominator = ConvertToDecimal(adjustmentDenominator, 1);
        }

        /// <summary>
        /// Returns the parsed value, or nullValue when TryParse fails, for example on null or
        /// "n/a".
        /// </summary>
        private decimal ConvertToDecimal(string value, decimal nullValue = 0)
        {
            return decimal.TryParse(value, out var convertedValue) ? convertedValue : nullValue;
        }
    }
}
