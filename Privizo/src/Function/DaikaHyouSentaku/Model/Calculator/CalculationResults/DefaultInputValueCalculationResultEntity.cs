/*
 * Carries one calculated default input value from the calculator to the code that fills in initial
 * inputs. Each value is keyed by price table code, condition code and node. All four values are
 * set once in the constructor, and the private setters stop any change from outside the class.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults
{
    /// <summary>
    /// 初期入力値計算結果エンティティー
    /// </summary>
    public class DefaultInputValueCalculationResultEntity
    {
        /// <summary>
        /// 初期入力値
        /// </summary>
        public string DefaultInputValue { get; private set; }

        /// <summary>
        /// 単価表コード
        /// </summary>
        public string PriceTableCode { get; private set; }

        /// <summary>
        /// 条件コード
        /// </summary>
        public string ConditionCode { get; private set; }

        /// <summary>
        /// ノード
        /// </summary>
        public long Node { get; private set; }

        /// <summary>
        /// 初期化する。
        /// </summary>
        public DefaultInputValueCalculationResultEntity(
            string priceTableCode, 
            string conditionCode, 
            long node,
            string defaultInputValue
            )
        {
            // Arguments are stored exactly as passed, and none is checked for null or empty here.
            PriceTableCode = priceTableCode;
            ConditionCode = conditionCode;
            Node = node;
            DefaultInputValue = defaultInputValue;
        }
    }
}
