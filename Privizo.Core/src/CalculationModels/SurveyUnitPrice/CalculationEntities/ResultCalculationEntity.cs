/*
 * Holds a value before and after rounding. The shared Zero instance is returned when the total or
 * the quantity is zero.
 */
namespace Privizo.Core.CalculationModels.SurveyUnitPrice.CalculationEntities
{
	public sealed class ResultCalculationEntity
	{
		public static readonly ResultCalculationEntity Zero = new ResultCalculationEntity(decimal.Zero, decimal.Zero);

		public decimal SourceValue { get; }
		public decimal RoundedValue { get; }

		public ResultCalculationEntity(decimal sourceValue, decimal roundedValue)
		{
			SourceValue = sourceValue;
			RoundedValue = roundedValue;
		}
	}
}
