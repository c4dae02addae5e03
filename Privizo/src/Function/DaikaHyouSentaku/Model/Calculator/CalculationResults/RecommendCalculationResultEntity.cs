/*
 * Carries a yes/no recommendation for one node of a price table condition, keyed by price table
 * code, condition code and node. It mirrors the material recommendation result but is keyed by
 * node instead of item and unit price codes. All values are fixed at construction.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults
{
    /// <summary>
    /// おすすめ計算結果エンティティー
    /// </summary>
    public class RecommendCalculationResultEntity
    {
        /// <summary>
        /// おすすめ
        /// </summary>
        public bool Recommend { get; private set; }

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
        public RecommendCalculationResultEntity(
            string priceTableCode, 
            string conditionCode, 
            long node,
            bool recommend
            )
        {
            // Arguments are stored as passed, and the codes are not checked for null.
            PriceTableCode = priceTableCode;
            ConditionCode = conditionCode;
            Node = node;
            Recommend = recommend;
        }
    }
}
