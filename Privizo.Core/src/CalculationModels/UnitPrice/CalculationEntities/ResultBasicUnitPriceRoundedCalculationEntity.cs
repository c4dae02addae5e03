/*
 * Carries one unit price after the individual rounding format has been applied. It is set once in
 * the constructor and read through RoundedValue.
 */
namespace Privizo.Core.CalculationModels.UnitPrice.CalculationEntities
{
	/// <summary>
	///     単価丸め結果
	/// </summary>
	public class ResultBasicUnitPriceRoundedCalculationEntity
	{
		#region コンストラクタ

		/// <summary>
		///     単価丸め結果
		/// </summary>
		/// <param name="roundedValue">丸められた単価</param>
		public ResultBasicUnitPriceRoundedCalculationEntity(decimal roundedValue)
		{
			RoundedValue = roundedValue;
		}

		#endregion

		#region プロパティ

		/// <summary>
		///     丸められた単価
		/// </summary>
		public decimal RoundedValue { get; }

		#endregion
	}
}
