/*
 * Rounds a single unit price by running it through the formula calculator as one row, [1] = [U],
 * with the given rounding format attached. The constructor stores the value and the format, then
 * computes the result at once, so UnitPriceResult is ready as soon as the object exists. Both the
 * unit-conversion path and the full unit price calculation use it to apply a stack's individual
 * unit price rounding setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Core.CalculationModels.UnitPrice.CalculationEntities;

namespace Privizo.Core.CalculationModels.UnitPrice
{
	/// <summary>
	///     基礎単価丸め単価計算結果
	/// </summary>
	public sealed class BasicUnitPriceRoundUnitPriceCalculationModel : BaseCalculationModel
	{
		#region コンストラクタ

		/// <summary>
		///     基礎単価丸め単価計算結果
		/// </summary>
		/// <param name="unitPrice">単価</param>
		/// <param name="basicUnitPriceStackRoundFormula">基礎単価スタック丸め方法</param>
		public BasicUnitPriceRoundUnitPriceCalculationModel(decimal unitPrice, string basicUnitPriceStackRoundFormula)
		{
			UnitPrice = unitPrice;
			// A null or empty format falls back to the pass-through {0}, so the price comes back
			// as given.
			BasicUnitPriceStackRoundFormula = string.IsNullOrEmpty(basicUnitPriceStackRoundFormula) ? "{0}" : basicUnitPriceStackRoundFormula;
			// Calculate reads UnitPrice and BasicUnitPriceStackRoundFormula, so both must be
			// assigned before this call.
			UnitPriceResult = Calculate();
		}

		#endregion

		#region プロパティ

		/// <summary>
		///     一番強い丸め単価設定
		/// </summary>
		public decimal UnitPrice { get; }

		/// <summary>
		///     基礎単価スタック丸め方法
		/// </summary>
		public string BasicUnitPriceStackRoundFormula { get; }

		/// <summary>
		///     単価計算結果
		/// </summary>
		public ResultBasicUnitPriceRoundedCalculationEntity UnitPriceResult { get; private set; }

		#endregion

		#region メソッド

		/// <summary>
		///     丸めて計算します
		/// </summary>
		/// <returns>結果</returns>
		private ResultBasicUnitPriceRoundedCalculationEntity Calculate()
		{
			#region 変数設定
			var constantDictionary = new Dictionary<string, string>
			{
				{"[U]", UnitPrice.ToString()}
			};

			var formulaSet = new FormulaSet();

			formulaSet.Add(new PartialFormula("[1]", "[U]", BasicUnitPriceStackRoundFormula, true, false));
			#endregion

			#region 計算実行
			var executor = new CalculateExecutor(constantDictionary, formulaSet, true);

			NumericFactor factor;
			// Only exactly one result, with no error and a NumericFactor value, is accepted, and
			// factor is assigned inside this condition for use below. Any other outcome throws.
			if (executor.Results == null || executor.Results.Any(x => x.HasError) || executor.Results.Count() != 1 || !((factor = executor.Results.Last().Result as NumericFactor) != null))
			{
				throw new Exception("実数量計算エラー");
			}
			#endregion

			return new ResultBasicUnitPriceRoundedCalculationEntity(factor.ToDecimal());
		}

		#endregion
	}
}
