/*
 * Carries one calculated placeholder (automatic input) value, keyed by price table code, condition
 * code and node, in the same shape as the default input value result. Every value is set once in
 * the constructor, and the private setters keep it unchanged from outside.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults
{
    /// <summary>
    /// 自動入力値計算結果エンティティー
    /// </summary>
    public class PlaceHolderValueCalculationResultEntity
    {
        /// <summary>
        /// 自動入力値
        /// </summary>
        public string PlaceHolderValue { get; private set; }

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
        public PlaceHolderValueCalculationResultEntity(
            string priceTableCode, 
            string conditionCode, 
            long node,
            string placeHolderValue
            )
        {
            // Arguments are stored as passed, so a null or empty placeholder value reaches callers
            // unchanged.
            PriceTableCode = priceTableCode;
            ConditionCode = conditionCode;
            Node = node;
            PlaceHolderValue = placeHolderValue;
        }
    }
}
