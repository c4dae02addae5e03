/*
 * Computes a construction price by sending values and two chained formulas to the calculator
 * engine and reading back one result. The constructor only stores the inputs, and Execute does all
 * the work: it maps the properties to the placeholders [P], [D] and [R], multiplies the difference
 * by the rate, adds the random maximum amount, and stores the second formula's value in Result.
 * Result stays 0 until Execute is called, and each call recomputes it from the same stored inputs.
 */
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.ReportSupport.Construction.Model
{
    /// <summary>
    /// 工事価格計算モデル
    /// </summary>
    public class ConstructionPriceCalculationModel
    {
        #region プロパティ

        /// <summary>
        /// ランダム性最大額
        /// </summary>
        public decimal RandomMaxPrice { get; }

        /// <summary>
        /// 工事価格差額
        /// </summary>
        public decimal ConstructionDiffPrice { get; }

        /// <summary>
        /// 積算使用掛率
        /// </summary>
        public double Rate { get; }

        /// <summary>
        /// 計算結果
        /// </summary>
        public decimal Result { get; private set; } = 0;

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// 工事価格計算モデル
        /// </summary>
        /// <param name="randomMaxPrice">ランダム性最大額</param>
        /// <param name="constructionDiffPrice">工事価格差額</param>
        /// <param name="rate">積算使用掛率</param>
        public ConstructionPriceCalculationModel(
            decimal randomMaxPrice,
            decimal constructionDiffPrice,
            double rate)
        {
            // Inputs are stored as given, with no range check, so negative or zero values go
            // straight to the formulas.
            RandomMaxPrice = randomMaxPrice;
            ConstructionDiffPrice = constructionDiffPrice;
            Rate = rate;
        }

        #endregion コンストラクタ

        #region パブリック メソッド

        /// <summary>
        /// 工事価格を計算します。
        /// </summary>
        public void Execute()
        {
            // 実行値
            var variableSet = new Dictionary<string, string>();
            // 計算式
            var formulaSet = new FormulaSet();

            // 実行値設定
            variableSet.Add("[P]", RandomMaxPrice.ToString());
            variableSet.Add("[D]", ConstructionDiffPrice.ToString());
            // Every value reaches the engine as the string from its own ToString call, because the
            // variable set maps placeholder names to text.
            variableSet.Add("[R]", Rate.ToString());

            // 計算式設定
            formulaSet.Add(new PartialFormula("[1]", "[D]*[R]", "{2:4:0}"));
            // This formula uses [1], so it must be added after the first one; Result reads
            // position 1, which is this step. For example, D=1000, R=0.9 and P=50 give [1]=900 and
            // [2]=950 before the rounding format is applied.
            formulaSet.Add(new PartialFormula("[2]", "[1]+[P]", "{2:4:0}"));

            // 計算式 実行
            var calc = new CalculateExecutor(variableSet, formulaSet);

            // 計算結果
            Result = ((NumericFactor)calc.Results.ElementAt(1).Result).ToDecimal();
        }

        #endregion パブリック メソッド
    }
}
