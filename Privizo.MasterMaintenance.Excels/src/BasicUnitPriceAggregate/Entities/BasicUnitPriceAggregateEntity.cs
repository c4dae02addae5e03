/*
 * Holds one row of the 基礎単価集計分類 sheet: its code, its name and its basic unit price type, all set
 * once in the constructor.
 */
using Privizo.Elements;
using Privizo.Types;

namespace Privizo.MasterMaintenance.Excels.BasicUnitPriceAggregate.Entities
{
    public class BasicUnitPriceAggregateEntity
    {

        /// <summary>
        /// 基礎単価集計分類コード
        /// </summary>
        public string BasicUnitPriceAggregateCategoryCode { get; }

        /// <summary>
        /// 基礎単価集計分類名称
        /// </summary>
        public string BasicUnitPriceAggregateCategoryName { get; }

        /// <summary>
        /// 基礎単価タイプ
        /// </summary>
        public short BasicUnitPriceType { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="basicUnitPriceAggregateCategoryCode"></param>
        /// <param name="basicUnitPriceAggregateCategoryName"></param>
        /// <param name="basicUnitPriceType"></param>
        public BasicUnitPriceAggregateEntity(
            string basicUnitPriceAggregateCategoryCode,
            string basicUnitPriceAggregateCategoryName,
            short basicUnitPriceType
        )
        {
            this.BasicUnitPriceAggregateCategoryCode = basicUnitPriceAggregateCategoryCode;
            this.BasicUnitPriceAggregateCategoryName = basicUnitPriceAggregateCategoryName;
            // Values are stored as given with no checks, so empty code or name strings are kept.
            // In the reader the type comes from ParseBasicUnitPriceTypeShort as a short.
            this.BasicUnitPriceType = basicUnitPriceType;
        }
    }
}
