/*
 * Pairs a work item's price before rounding with its price after the item and common rounding
 * rules.
 */
namespace Privizo.Core.CalculationModels.Price.CalculationEntities
{
	public sealed class ResultCalculationEntity
	{
		public decimal SourceValue { get; }
		public decimal RoundedValue { get; }

		public ResultCalculationEntity(decimal sourceValue, decimal roundedValue)
		{
			SourceValue = sourceValue;
			RoundedValue = roundedValue;
		}
	}
}
