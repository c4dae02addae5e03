using Privizo.MariaDB.DBEntities.Bases;
using System.Dynamic;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 雑費率テーブルデータエンティティ
    /// </summary>
    public sealed class SundryExpenseRateDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        /// 基礎単価年
        /// </summary>
        public string BasicUnitPriceYear { get; set; }

        /// <summary>
        /// 基礎単価月
        /// </summary>
        public string BasicUnitPriceMonth { get; set; }

        /// <summary>
        /// 基礎単価版
        /// </summary>
        public short BasicUnitPriceRevision { get; set; }

        /// <summary>
        /// 基礎単価カテゴリコード
        /// </summary>
        public string BasicUnitPriceCategoryCode { get; set; }

        /// <summary>
        /// 基礎単価コード
        /// </summary>
        public string BasicUnitPriceCode { get; set; }

        /// <summary>
        /// 基礎単価枝番
        /// </summary>
        public short BasicUnitPriceSequence { get; set; }

        /// <summary>
        /// 率
        /// </summary>
        public decimal Rate { get; set; }

        #endregion プロパティ
    }
}
