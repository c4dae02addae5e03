using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 単価適用地区テーブルデータエンティティ
    /// </summary>
    public class UnitPriceDistrictDBEntity : CommonColumnDBEntity
    {
        #region プロパティ

        /// <summary>
        ///単価適用地区コード
        /// </summary>
        public string UnitPriceDistrictCode { get; set; }

        /// <summary>
        /// 単価適用地区名
        /// </summary>
        public string UnitPriceDistrictName { get; set; }

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; set; }

        #endregion プロパティ
    }
}
