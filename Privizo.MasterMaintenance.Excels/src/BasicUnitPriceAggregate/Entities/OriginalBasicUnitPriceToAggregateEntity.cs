/*
 * Holds one row of the オリジナル基礎単価集計分類 sheet: a category code and whether that row is the default.
 */
namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceAggregate.Entities
{
    public class OriginalBasicUnitPriceToAggregateEntity
    {

        /// <summary>
        /// 基礎単価集計分類コード
        /// </summary>
        public string BasicUnitPriceAggregateCategoryCode { get; }

        /// <summary>
        /// デフォルト
        /// </summary>
        public bool DefaultSetting { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="basicUnitPriceAggregateCategoryCode"></param>
        /// <param name="defaultSetting"></param>
        public OriginalBasicUnitPriceToAggregateEntity(
            string basicUnitPriceAggregateCategoryCode,
            bool defaultSetting
        )
        {
            this.BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
            // Stored unchecked; the reader, not this class, enforces that exactly one row is the
            // default.
            this.DefaultSetting = defaultSetting;
        }
    }
}
