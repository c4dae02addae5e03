/*
 * Derives three amounts from one planned price using the calculator engine: the current price and
 * the upper and lower limits. The constructor stores the price, three coefficients and two
 * rounding formats, and Execute multiplies the same original price by each coefficient in its own
 * formula. The current amount uses CurrentRoundFormula, and both limits share ScaleRoundFormula.
 * CurrentPrice, UpperPrice and LowerPrice keep their default of 0 until Execute runs. Execute
 * fills them by position in the engine's results, so the order in which the formulas are added
 * decides which property gets which value.
 */
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using System.Linq;

namespace Privizo.Function.ReportSupport.Construction.Model
{
    /// <summary>
    /// 限度額計算モデル
    /// </summary>
    public class LimitPriceCalculationModel
    {
        #region プロパティ

        /// <summary>
        /// 予定価格（元）
        /// </summary>
        public decimal EstimatedBasisPrice { get; }

        /// <summary>
        /// 現額率
        /// </summary>
        public double CurrentCoefficient { get; }

        /// <summary>
        /// 上限率
        /// </summary>
        public double UpperCoefficient { get; }

        /// <summary>
        /// 下限率
        /// </summary>
        public double LowerCoefficient { get; }

        /// <summary>
        /// 予定価格（現）
        /// </summary>
        public decimal CurrentPrice { get; private set; }

        /// <summary>
        /// 上限
        /// </summary>
        public decimal UpperPrice { get; private set; }

        /// <summary>
        /// 下限
        /// </summary>
        public decimal LowerPrice { get; private set; }

        /// <summary>
        /// 現額算出式フォーマット
        /// </summary>
        public string CurrentRoundFormula { get; }

        /// <summary>
        /// 限度額算出式フォーマット
        /// </summary>
        public string ScaleRoundFormula { get; }

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// 限度額計算モデル
        /// </summary>
        /// <param name="estimatedBasisPrice">予定価格</param>
        /// <param name="currentCoefficient">現額率</param>
        /// <param name="upperCoefficient">上限率</param>
        /// <param name="lowerCoefficient">下限率</param>
        /// <param name="currentRoundFormula">現額算出式フォーマット</param>
        /// <param name="scaleRoundFormula">限度額算出式フォーマット</param>
        public LimitPriceCalculationModel(
            decimal estimatedBasisPrice,
            double currentCoefficient,
            double upperCoefficient,
            double lowerCoefficient,
            string currentRoundFormula,
            string scaleRoundFormula)
        {
            // Price and coefficients are kept exactly as given, so a coefficient of zero yields a
            // zero amount and no check ties the upper rate to be above the lower one.
            EstimatedBasisPrice = estimatedBasisPrice;
            CurrentCoefficient = currentCoefficient;
            UpperCoefficient = upperCoefficient;
            LowerCoefficient = lowerCoefficient;
            // A null or empty format falls back to "{2:4:0}", the same fixed format the
            // construction price model uses, so the engine always gets a non-empty format.
            CurrentRoundFormula = string.IsNullOrEmpty(currentRoundFormula) ? "{2:4:0}" : currentRoundFormula;
            // The limit format has its own fallback, so either format can be left empty without
            // affecting the other.
            ScaleRoundFormula = string.IsNullOrEmpty(scaleRoundFormula) ? "{2:4:0}" : scaleRoundFormula;
        }

        #endregion コンストラクタ

        #region パブリック メソッド

        /// <summary>
        /// 価格を計算します。
        /// </summary>
        public void Execute()
        {
            // 実行値
            var variableSet = new System.Collections.Generic.Dictionary<string, string>();
            // 計算式
            var formulaSet = new FormulaSet();

            // 実行値設定
            variableSet.Add("[P]", EstimatedBasisPrice.ToString());
            variableSet.Add("[RC]", CurrentCoefficient.ToString());
            variableSet.Add("[RU]", UpperCoefficient.ToString());
            // All three coefficients are doubles that are turned to text here and read back by the
            // engine from that string.
            variableSet.Add("[RL]", LowerCoefficient.ToString());

            // 計算式設定
            formulaSet.Add(new PartialFormula("[1]", "[P]*[RC]", CurrentRoundFormula));
            // Both limits multiply the original price [P], not the rounded current amount [1]. For
            // example, P=10,000,000 with RC=1.0, RU=0.95 and RL=0.8 gives 10,000,000, 9,500,000
            // and 8,000,000 before rounding.
            formulaSet.Add(new PartialFormula("[2]", "[P]*[RU]", ScaleRoundFormula));
            // The lower limit uses the same format as the upper one, so both limits are always
            // rounded alike.
            formulaSet.Add(new PartialFormula("[3]", "[P]*[RL]", ScaleRoundFormula));

            // 計算式 実行
            var calc = new CalculateExecutor(variableSet, formulaSet);

            // 計算結果
            CurrentPrice = ((NumericFactor)calc.Results.ElementAt(0).Result).ToDecimal();
            // Results are read by index in the order the formulas were added, where 0 is the
            // current amount, 1 the upper and 2 the lower.
            UpperPrice = ((NumericFactor)calc.Results.ElementAt(1).Result).ToDecimal();
            // Inserting or reordering formulas above would shift these indexes and put values in
            // the wrong properties.
            LowerPrice = ((NumericFactor)calc.Results.ElementAt(2).Result).ToDecimal();
        }

        #endregion パブリック メソッド
    }
}
