/*
 * Converts a basic unit price stack's source unit price and base unit price by its unit conversion
 * factor, with no corrections applied. Both products are rounded with the stack's conversion round
 * format. When the stack's round setting asks for individual unit price rounding, each product is
 * then rounded again through BasicUnitPriceRoundUnitPriceCalculationModel.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Core.Entities.Stack;

namespace Privizo.Core.CalculationModels.UnitPrice
{
	/// <summary>
	///     単価計算のみの計算モデル
	/// </summary>
	public class ExecuteUnitConversionOnlyCalculationModel
	{
		#region メソッド

		/// <summary>
		///     計算結果を取得します
		/// </summary>
		/// <param name="stack">スタック</param>
		/// <returns>計算結果</returns>
		public static (decimal UnitPrice, decimal BaseUnitPrice) ExecuteUnitConversionOnly(BasicUnitPriceStackEntity stack)
		{
			#region 変数設定
			// An empty conversion format becomes the pass-through {0}.
			var unitConversionRoundFormula = string.IsNullOrEmpty(stack.UnitConversionRoundFormula.Value) ? "{0}" : stack.UnitConversionRoundFormula.Value;
			var unitPriceConversionFactor = stack.UnitConversionFactor.Value.ToString();
			var constantDictionary = new Dictionary<string, string>
			{
				{"[U]", stack.SourceUnitPrice.ToDecimal().ToString()},
				{"[BU]", stack.SourceBaseUnitPrice.ToDecimal().ToString()},
				{"[CR]", unitPriceConversionFactor}
			};

			var formulaSet = new FormulaSet();
			// Row [0] is the unit price and row [1] the base unit price, and the results are read
			// back by these positions below. For example, a source unit price of 1200 with factor
			// 0.5 gives [0] = 600 before rounding.
			formulaSet.Add(new PartialFormula("[0]", "[U]*[CR]", unitConversionRoundFormula, true, false));
			formulaSet.Add(new PartialFormula("[1]", "[BU]*[CR]", unitConversionRoundFormula, true, false));
			#endregion

			#region 計算実行
			var executor = new CalculateExecutor(constantDictionary, formulaSet, true);
			#endregion

			#region 丸め処理
			// A null round setting or an unset individual flag skips the second rounding and
			// returns the converted values as computed.
			if (stack.RoundSetting != null && stack.RoundSetting.IsIndividualRoundSettingUnitPrice.Value)
			{
				var unitPrice = new BasicUnitPriceRoundUnitPriceCalculationModel(((NumericFactor) executor.Results.ElementAt(0).Result).ToDecimal(), stack.RoundSetting.UnitPriceRoundSetting.ToString()).UnitPriceResult.RoundedValue;
				var baseUnitPrice = new BasicUnitPriceRoundUnitPriceCalculationModel(((NumericFactor) executor.Results.ElementAt(1).Result).ToDecimal(), stack.RoundSetting.UnitPriceRoundSetting.ToString()).UnitPriceResult.RoundedValue;
				return (unitPrice, baseUnitPrice);
			}

			var sourceUnitPrice = ((NumericFactor) executor.Results.ElementAt(0).Result).ToDecimal();
			var sourceBaseUnitPrice = ((NumericFactor) executor.Results.ElementAt(1).Result).ToDecimal();
			return (sourceUnitPrice, sourceBaseUnitPrice);
			#endregion
		}

		#endregion
	}
}
