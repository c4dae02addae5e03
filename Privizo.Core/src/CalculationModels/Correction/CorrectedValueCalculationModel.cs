/*
 * Multiplies a quantity by a correction rate and rounds the product with a caller-supplied round
 * formula, using the shared formula calculator. The constructor only stores the inputs. Execute
 * must be called before Result is read, because Result stays null until then.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Core.CalculationModels.Correction.CalculationEntities;

namespace Privizo.Core.CalculationModels.Correction
{
    /// <summary>
    /// 数量の補正された数値を算出します。
    /// </summary>
    public sealed class CorrectedValueCalculationModel : BaseCalculationModel
    {
        /// <summary>
        /// 値を取得します。
        /// </summary>
        public decimal Value { get; }

        /// <summary>
        /// 補正率を取得します。
        /// </summary>
        public decimal Rate { get; }

        /// <summary>
        /// 補正された値に適用する端数計算式を取得します。
        /// </summary>
        public string RoundFormula { get; }

        /// <summary>
        /// 計算結果を取得します。
        /// </summary>
        public ResultCalculationEntity Result { get; private set; }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="value"></param>
        /// <param name="rate"></param>
        /// <param name="roundFormula"></param>
        public CorrectedValueCalculationModel(decimal value, decimal rate, string roundFormula)
        {
            this.Value = value;
            this.Rate = rate;
            this.RoundFormula = roundFormula;
        }

        /// <summary>
        /// 計算を実行します。
        /// </summary>
        public void Execute()
        {
            // The value and rate reach the calculator as text under the names [V] and [R], which
            // the formula below refers to. The parameterless ToString formats them with the
            // current culture.
            var variables = new Dictionary<string, string>{{"[V]", this.Value.ToString()},{"[R]", this.Rate.ToString()}};
            var formulas = new FormulaSet{
                new PartialFormula("[1]", "[V]*[R]", this.RoundFormula, true, false)
            };
            var executor = new CalculateExecutor(variables, formulas, true);
            // The set has one formula row, so the first result is the rounded product. For
            // example, Value 12.5 and Rate 1.1 give 13.75 before RoundFormula is applied. A result
            // that is not a NumericFactor makes the as-cast yield null, so the ToDecimal call
            // throws.
            this.Result = new ResultCalculationEntity((executor.Results.ElementAt(0).Result as NumericFactor).ToDecimal());
        }
    }
}
