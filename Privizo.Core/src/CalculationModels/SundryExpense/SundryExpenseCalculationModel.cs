/*
 * Computes overhead amounts with a formula executor. It covers an amount from a price and a rate,
 * a rounding adjustment for a total, and, for labour-rate details, an amount that brings the total
 * onto a rounded value. Each method builds variables and numbered formulas, runs them, and stores
 * one parsed result in ResultPrice, which the next call overwrites.
 */
using Privizo.Common.Calculator;
using Privizo.Common.Utility;
using Privizo.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Privizo.Core.CalculationModels.SundryExpense
{
	public sealed class SundryExpenseCalculationModel : BaseCalculationModel
	{
		public decimal ResultPrice { get; private set; }

		public SundryExpenseCalculationModel()
		{
		}

		/// <summary>
		/// 諸経費計算（金額設定）
		/// </summary>
		/// <param name="priceAmount">計算した単価の金額</param>
		/// <param name="sundryExpensesRate">諸経費率</param>
		/// <param name="roundSettingFormula">端数処理設定得式</param>
		/// <param name="commonRoundSettingFormula">端数処理設定得式</param>
		public void CalculationRate(decimal priceAmount, decimal sundryExpensesRate, string roundSettingFormula, string commonRoundSettingFormula)
		{
			var variables = new List<VariableEntity>
			{
				new VariableEntity("[A]", sundryExpensesRate.ToString()),
				new VariableEntity("[B]", priceAmount.ToString())
			};

			// "{0}" is the format used wherever a step applies no rounding, so an empty item rule
			// is turned into it before the rules are resolved.
			if (string.IsNullOrEmpty(roundSettingFormula))
			{
				// 端数処理設定式が存在しない場合
				roundSettingFormula = "{0}";
			}

			var (roundFormula, roundFormulaCommon) = Utility.ResolveRoundFormulas(roundSettingFormula, commonRoundSettingFormula);

			var formulaList = new List<FormulaEntity>
			{
				new FormulaEntity(1, "[B]*[A]", roundFormula),  // 計算結果（＝【B】 * 【A】）
				new FormulaEntity(2, "[1]", roundFormulaCommon)
			};

			var executor = new Executor
			{
				Variables = variables,
				Formulas = formulaList
			};
			executor.Execute(true);

			// The last result is the product after both roundings. For example, price 1000 at rate
			// 0.15 gives 150 before rounding. An unparsable value gives zero.
			if (decimal.TryParse(executor.CalculationResults.Last().CalculationResult.Value, out decimal result))
			{
				this.ResultPrice = result;
			}
			else
			{
				this.ResultPrice = decimal.Zero;
			}
		}

		/// <summary>
		/// 諸経費計算（丸め設定）
		/// </summary>
		/// <param name="totalAmountWithoutSundryExpenses">純工事原価</param>
		/// <param name="roundSettingFormula">端数処理設定得式</param>
		public void CalculationRound(decimal totalAmountWithoutSundryExpenses, string roundSettingFormula)
		{
			var variables = new List<VariableEntity>
			{
				new VariableEntity("[A]", totalAmountWithoutSundryExpenses.ToString())
			};

			// Step 2 is the rounded total minus the original, the amount that brings the total to
			// its rounded value. If the rule turns 12,345 into 13,000, the result is 655.
			var formulaList = new List<FormulaEntity>
			{
				new FormulaEntity(1, "[A]", roundSettingFormula),   // 四捨五入結果（＝P）
				new FormulaEntity(2, "[1]-[A]", "{0}"),                 // 純工事原価に加算する値（＝【1】− 【P】）
			};

			var executor = new Executor
			{
				Variables = variables,
				Formulas = formulaList
			};
			executor.Execute(true);

			if (decimal.TryParse(executor.CalculationResults.ElementAt(1).CalculationResult.Value, out decimal result))
			{
				this.ResultPrice = result;
			}
			else
			{
				this.ResultPrice = decimal.Zero;
			}
		}

		/// <summary>
		/// 諸経費計算（歩掛明細）
		/// </summary>
		public void CalculationRateRound(decimal totalAmountWithoutSundryExpenses, decimal priceAmount, decimal sundryExpensesRate, string roundSettingFormula)
		{
			var variables = new List<VariableEntity>
			{
				new VariableEntity("[A]", sundryExpensesRate.ToString()),
				new VariableEntity("[B]", totalAmountWithoutSundryExpenses.ToString()),
				new VariableEntity("[C]", priceAmount.ToString())
			};

			// [4] is the fraction the item rule takes off total plus overhead, and [6] is the one
			// the substituted rule takes off. The first of [1]-[4] and [1]-[6] that is not
			// negative is used; if both are negative, the raw overhead [1] is used. Example:
			// overhead 150 and total 12,000 give [2] = 12,150. If [3] is 12,100, then [4] is 50
			// and the result is 100, keeping total plus overhead on 12,100.
			var formulaList = new List<FormulaEntity>
			{
				new FormulaEntity(1, "[C]*[A]", "{0}"),                           // 歩掛結果（＝U * ノ率）
				new FormulaEntity(2, "[B]+[1]", "{0}"),                           // 純工事原価 + 歩掛結果
				new FormulaEntity(3, "[2]", roundSettingFormula),                   // 端数処理結果
				new FormulaEntity(4, "[2]-[3]", "{0}"),                           // 純工事原価に加算する値（＝【2】− 【3】）
				new FormulaEntity(5, "[2]", GetSubstituteRoundFormula(roundSettingFormula)),   // 四捨五入結果（＝P）
				new FormulaEntity(6, "[2]-[5]", "{0}"),                           // 純工事原価に加算する値（＝【2】− 【P】）
				new FormulaEntity(7, "IF([1]-[4]<0,IF([1]-[6]<0,[1],[1]-[6]),[1]-[4])", "{0}")             // 一円以下切り上げの場合は端数とP相殺式を比較し、小さいほうを採用する
			};

			var executor = new Executor
			{
				Variables = variables,
				Formulas = formulaList
			};
			executor.Execute(true);

			// Index 6 is formula 7, the chosen overhead. An unparsable value gives zero.
			if (decimal.TryParse(executor.CalculationResults.ElementAt(6).CalculationResult.Value, out decimal result))
			{
				this.ResultPrice = result;
			}
			else
			{
				this.ResultPrice = decimal.Zero;
			}
		}

		// 一円以下丸め処理に使用する丸め数式に変換する
		private static string GetSubstituteRoundFormula(string roundFormula)
		{
			// キーと値をセットする
			var table = new Dictionary<string, string>
			{
				{ "1", "4" },
				{ "2", "4" },
				{ "3", "4" },
				{ "5", "4" },
				{ "6", "9" },
				{ "7", "9" },
				{ "8", "9" },
				{ "10", "9" },
				{ "11", "14" },
				{ "12", "14" },
				{ "13", "14" },
				{ "15", "14" }
			};

			// テーブル内のキーを渡して扱いやすい形にする
			var regex = new Regex(string.Join("|", table.Keys.Select(x => "(?<=^{2:(\\(|))" + x + "(?=:)")));
			// The pattern above matches a key only right after "{2:" at the very start, optionally
			// followed by "(", and only when a ":" comes next. So only a whole key in that
			// position is replaced, "1" never matches the start of "10", and key order in the
			// pattern does not matter.
			var result = roundFormula;

			// マッチしたものを置換する
			if (regex.IsMatch(roundFormula))
			{
				// Example: "{2:3:" at the start becomes "{2:4:". A formula with no key in that
				// position is returned unchanged.
				result = regex.Replace(roundFormula, (match) =>
				{
					return table[match.Value];
				});
			}
			return result;
		}
	}
}
