/*
 * Whether recommended condition values are used, stored as its number in the learning database.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 価格表推奨学習種別
    /// </summary>
    public enum PriceTableRecommendLearningType
    {
        UseRecommend = 0,
        NotUseRecommend = 1,
    }
}
