using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する価格基準表参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToPriceTableStandardDBEntity : BaseDBEntity {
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
        ///デフォルト
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
