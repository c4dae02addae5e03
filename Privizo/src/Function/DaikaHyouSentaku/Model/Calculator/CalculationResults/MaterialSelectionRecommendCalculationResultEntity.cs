/*
 * Carries a recommendation flag for one material choice within a price table's condition. Unlike
 * the node-based recommendation result, it is keyed by price table code, condition code, condition
 * item code and basic unit price code. All values are set once in the constructor and cannot be
 * changed from outside through the private setters.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults
{
    /// <summary>
    /// 資材ごとのおすすめ計算結果エンティティー
    /// </summary>
    public class MaterialSelectionRecommendCalculationResultEntity
    {
        /// <summary>
        /// 単価表コード
        /// </summary>
        public string PriceTableCode { get; private set; }

        /// <summary>
        /// 条件コード
        /// </summary>
        public string ConditionCode { get; private set; }

        /// <summary>
        /// 条件項目コード
        /// </summary>
        public string ConditionItemCode { get; private set; }

        /// <summary>
        /// 基本単価コード
        /// </summary>
        public string BasicUnitPriceCode { get; private set; }

        /// <summary>
        /// おすすめ
        /// </summary>
        public bool Recommend { get; private set; }

        /// <summary>
        /// 初期化する。
        /// </summary>
        public MaterialSelectionRecommendCalculationResultEntity(
            string priceTableCode, 
            string conditionCode, 
            string conditionItemCode,
            string basicUnitPriceCode,
            bool recommend)
        {
            // The four codes are stored as passed without validation; only the recommend flag
            // distinguishes one candidate from another with the same keys.
            PriceTableCode = priceTableCode;
            ConditionCode = conditionCode;
            ConditionItemCode = conditionItemCode;
            BasicUnitPriceCode = basicUnitPriceCode;
            Recommend = recommend;
        }
    }
}
