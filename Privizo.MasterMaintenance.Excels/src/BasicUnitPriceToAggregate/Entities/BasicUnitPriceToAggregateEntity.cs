/*
 * Holds one aggregate-category row: its code text and whether it is the default, both set once by
 * the constructor and read-only afterward, with no checks on either value.
 */
namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceToAggregate.Entities
{
    /// <summary>
    /// 基礎単価集計分類マスタ集計分類Entityクラス
    /// </summary>
    public class BasicUnitPriceToAggregateEntity
    {
        /// <summary>
        /// 基礎単価集計分類コードを返す
        /// </summary>
        public string BasicUnitPriceAggregateCategoryCode { get; }

        /// <summary>
        /// デフォルト設定フラグを返す
        /// </summary>
        public bool DefaultSetting { get; }


        public BasicUnitPriceToAggregateEntity(string basicUnitPriceAggregateCategoryCode, bool defaultSetting)
        {
            BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
            DefaultSetting = defaultSetting;
        }
    }
}
