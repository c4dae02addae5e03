/*
 * Works out a labour-rate detail. It picks the rate formula whose price range holds the detail's
 * unit price and evaluates it to a rate, then multiplies price by rate and rounds by the item rule
 * and then the common rule. Both constructors run the whole calculation, so ResultRate and
 * ResultPrice are ready as soon as the object exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator;
using Privizo.Common.Calculator.Entities;
using Privizo.Common.Utility;
using Privizo.Core.Entities.Master.RateDetails;
using Privizo.Core.Entities.Stack;
using Privizo.Entities;

namespace Privizo.Core.CalculationModels.RateDetail
{
	public sealed class RateDetailCalculationModel : BaseCalculationModel
	{
		/// <summary>
		/// 歩掛明細登録情報
		/// </summary>
		private IEnumerable<RateDetailItemEntity> RateDetailItems { get; }
		/// <summary>
		/// 端数設定式の文字列
		/// </summary>
		private string PriceRoundFormula { get; }
		/// <summary>
		/// 全体の端数設定式の文字列
		/// </summary>
		public string PriceCommonRoundFormula { get; }

		/// <summary>
		/// 単価金額
		/// </summary>
		private decimal PriceAmount { get; set; }

		/// <summary>
		/// (出力)計算結果の歩掛
		/// </summary>
		public decimal ResultRate { get; private set; }
		/// <summary>
		/// (出力)計算結果の単価
		/// </summary>
		public decimal ResultPrice { get; private set; }

		/// <summary>
		/// 計算モデル
		/// </summary>
		/// <param name="rateDetailStack">歩掛明細データ</param>
		/// <param name="rateDetailItems">歩掛明細計算式</param>
		/// <param name="priceAmount">明細の単価</param>
		/// <param name="commonRoundSettingFormula">全体の端数設定式の文字列</param>
		public RateDetailCalculationModel(RateDetailStackEntity rateDetailStack, IEnumerable<RateDetailItemEntity> rateDetailItems, decimal priceAmount, string commonRoundSettingFormula)
		{
			if (rateDetailStack == null)
			{
				throw new ArgumentNullException();
			}
			if (rateDetailItems != null)
			{
				// Only entries matching the stack's basic unit price year, month, revision,
				// category code and code, with sequence 1, are kept. A null item list becomes an
				// empty one, which later gives a zero rate.
				this.RateDetailItems = rateDetailItems.Where(el => 
				      el.BasicUnitPriceYear.Value == rateDetailStack.BasicUnitPriceYear.Value
				   && el.BasicUnitPriceMonth.Value == rateDetailStack.BasicUnitPriceMonth.Value
				   && el.BasicUnitPriceRevision.Value == rateDetailStack.BasicUnitPriceRevision.Value
				   && el.BasicUnitPriceCategoryCode.Value == rateDetailStack.BasicUnitPriceCategoryCode.Value
				   && el.BasicUnitPriceCode.Value == rateDetailStack.BasicUnitPriceCode.Value
				   && el.BasicUnitPriceSequence.Value == 1
				).ToArray();
			}
			else
			{
				this.RateDetailItems = new List<RateDetailItemEntity>().ToArray();
			}
			this.PriceAmount = priceAmount;
			// An empty rounding formula falls back to "{0}", the format used for steps without
			// rounding.
			this.PriceRoundFormula = string.IsNullOrEmpty(rateDetailStack.PriceRoundFormula.Value) ? "{0}" : rateDetailStack.PriceRoundFormula.Value;
			this.PriceCommonRoundFormula = commonRoundSettingFormula;

			this.Calculate();
		}

		/// <summary>
		/// 計算モデル
		/// </summary>
		/// <param name="rateDetailItems">歩掛明細計算式</param>
		/// <param name="priceAmount">明細の単価</param>
		/// <param name="roundSettingFormula">端数設定式の文字列</param>
		/// <param name="commonRoundSettingFormula">全体の端数設定式の文字列</param>
		public RateDetailCalculationModel(IEnumerable<RateDetailItemEntity> rateDetailItems, decimal priceAmount, string roundSettingFormula, string commonRoundSettingFormula)
		{
			this.RateDetailItems = rateDetailItems;
			this.PriceAmount = priceAmount;
			this.PriceRoundFormula = string.IsNullOrEmpty(roundSettingFormula) ? "{0}" : roundSettingFormula;
			this.PriceCommonRoundFormula = commonRoundSettingFormula;

			this.Calculate();
		}

		/// <summary>
		/// 歩掛明細の計算式を計算する
		/// </summary>
		private void Calculate(bool isLogEnabled = false)
		{
			// The rate must be computed first, because CalculatePrice reads ResultRate as [B].
			this.ResultRate = this.CalculateRate(isLogEnabled);
			this.ResultPrice = this.CalculatePrice(isLogEnabled);
		}

		/// <summary>
		/// 歩掛明細単価の歩掛濃度計算結果をリターンする
		/// </summary>
		private decimal CalculateRate(bool isLogEnabled)
		{
			var variables = new List<VariableEntity>
			{
				new VariableEntity("[T]", this.PriceAmount.ToString())
			};

			// Picks the first item whose range holds the price. The minimum is exclusive, the
			// maximum is inclusive, and a missing bound is open. With ranges up to 10,000 and
			// above 10,000, a price of 10,000 takes the first range and 10,001 takes the second.
			var rateFormula = this.RateDetailItems.FirstOrDefault(x => (!(x.MinimumValue.Value is decimal) || x.MinimumValue.Value < this.PriceAmount) &&
			                                             ((x.MaximumValue.Value is decimal) ? x.MaximumValue.Value >= this.PriceAmount : true))?.RateFormula.Value;

			// No matching item, or an empty formula, evaluates "0", so the rate is zero. The
			// chosen formula can refer to the price as [T].
			var formulaList = new List<FormulaEntity>
			{
				new FormulaEntity(1, string.IsNullOrEmpty(rateFormula) ? "0" : rateFormula, "{0}")
			};

			var executor = new Executor { Variables = variables, Formulas = formulaList };
			executor.Execute(isLogEnabled);

			var finalResult = executor.CalculationResults.FirstOrDefault();

			// The type test also covers FirstOrDefault returning null. A missing or unparsable
			// result gives zero.
			if (finalResult is CalculationResultEntity && decimal.TryParse(finalResult.CalculationResult.Value, out decimal result))
			{
				return result;
			}

			return decimal.Zero;
		}

		private decimal CalculatePrice(bool isLogEnabled)
		{
			var variables = new List<VariableEntity>
			{
				new VariableEntity("[A]", this.PriceAmount.ToString()),
				new VariableEntity("[B]", this.ResultRate.ToString())
			};

			var (roundFormula, roundFormulaCommon) = Utility.ResolveRoundFormulas(this.PriceRoundFormula, this.PriceCommonRoundFormula);

			// Example: price 20,000 and rate 0.05 give 1,000, to which the item rule and then the
			// common rule are applied.
			var formulaList = new List<FormulaEntity>
			{
				new FormulaEntity(1, "[A]*[B]", roundFormula),
				new FormulaEntity(2, "[1]", roundFormulaCommon)
			};

			var executor = new Executor { Variables = variables, Formulas = formulaList };
			executor.Execute(isLogEnabled);

			var finalResult = executor.CalculationResults.Last();

			// The last result is the price after both roundings. An unparsable value gives zero.
			if (finalResult is CalculationResultEntity && decimal.TryParse(finalResult.CalculationResult.Value, out decimal result))
			{
				return result;
			}

			return decimal.Zero;
		}
	}
}
