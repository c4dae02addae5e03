/*
 * Carries the result of one required-input check, keyed by price table code, condition code and
 * node. The outcome is held as a string rather than a bool, so readers interpret its content
 * themselves. Values are fixed at construction by private setters.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults
{
    /// <summary>
    /// 入力必須チェック計算結果エンティティー
    /// </summary>
    public class InputCheckCalculationResultEntity
    {
        /// <summary>
        /// 入力必須チェック
        /// </summary>
        public string InputCheck { get; private set; }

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
        public InputCheckCalculationResultEntity(
            string priceTableCode, 
            string conditionCode, 
            long node,
            string inputCheck
            )
        {
            // Arguments are stored exactly as passed; neither the codes nor the check value are
            // validated here.
            PriceTableCode = priceTableCode;
            ConditionCode = conditionCode;
            Node = node;
            InputCheck = inputCheck;
        }
    }
}
