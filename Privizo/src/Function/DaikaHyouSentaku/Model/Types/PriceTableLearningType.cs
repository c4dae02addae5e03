/*
 * Learning mode of a price table's conditions, stored as its number in the learning database.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Types
{
    /// <summary>
    /// 価格表学習種別
    /// </summary>
    public enum PriceTableLearningType
    {
        Learning = 0,
        Clear = 1,
    }
}
