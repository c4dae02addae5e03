/*
 * Holds one computed price as a pair set once in the constructor. SourceValue is the value before
 * the final rounding steps, and RoundedValue is the value after them and after any individual unit
 * price rounding.
 */
using Privizo.Common.Utility;

namespace Privizo.Core.CalculationModels.UnitPrice.CalculationEntities
{
	/// <summary>
	///     単価計算結果
	/// </summary>
	public sealed class ResultCalculationEntity
	{
		#region コンストラクタ

		/// <summary>
		///     単価計算結果
		/// </summary>
		/// <param name="sourceValue">丸め前の数値</param>
		/// <param name="roundedValue">丸められた数値</param>
		public ResultCalculationEntity(decimal sourceValue, decimal roundedValue)
		{
			SourceValue = sourceValue;
			RoundedValue = roundedValue;
		}
		#endregion

		#region プロパティ

		/// <summary>
		///     丸め前の単価
		/// </summary>
		public decimal SourceValue { get; }

		/// <summary>
		///     丸められた単価
		/// </summary>
		public decimal RoundedValue { get; }
		#endregion
	}
}
