using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する基礎単価参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToBasicUnitPriceDBEntity : BaseDBEntity {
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
        ///基礎単価年度
        /// </summary>
        public string BasicUnitPriceYear { get; set; }

        /// <summary>
        ///基礎単価月
        /// </summary>
        public string BasicUnitPriceMonth { get; set; }

        /// <summary>
        ///基礎単価版
        /// </summary>
        public short BasicUnitPriceRevision { get; set; }

        /// <summary>
        ///基礎単価具備コード
        /// </summary>
        public string BasicUnitPriceCategoryCode { get; set; }

        /// <summary>
        ///基礎単価具備名称
        /// </summary>
        public string BasicUnitPriceCategoryName { get; set; }

        /// <summary>
        ///優先度
        /// </summary>
        public short Priority { get; set; }
    }
}
