using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する価格表参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToPriceTableDBEntity : BaseDBEntity {
        /// <summary>
        ///単価地区コード
        /// </summary>
        public string UnitPriceDistrictCode { get; set; }

        /// <summary>
        ///単価年度
        /// </summary>
        public string UnitPriceYear { get; set; }

        /// <summary>
        ///単価月
        /// </summary>
        public string UnitPriceMonth { get; set; }

        /// <summary>
        ///単価版
        /// </summary>
        public short UnitPriceRevision { get; set; }

        /// <summary>
        ///価格基準表年度
        /// </summary>
        public string PriceTableStandardYear { get; set; }

        /// <summary>
        ///価格基準表月
        /// </summary>
        public string PriceTableStandardMonth { get; set; }

        /// <summary>
        ///価格基準表版
        /// </summary>
        public short PriceTableStandardRevision { get; set; }

        /// <summary>
        ///価格表年度
        /// </summary>
        public string PriceTableYear { get; set; }

        /// <summary>
        ///価格表月
        /// </summary>
        public string PriceTableMonth { get; set; }

        /// <summary>
        ///価格表版
        /// </summary>
        public short PriceTableRevision { get; set; }

        /// <summary>
        ///発注区分具備コード
        /// </summary>
        public string PriceTableOrdererCategoryCode { get; set; }

        /// <summary>
        ///発注区分具備名称
        /// </summary>
        public string PriceTableOrdererCategoryName { get; set; }

        /// <summary>
        ///表示順番
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
