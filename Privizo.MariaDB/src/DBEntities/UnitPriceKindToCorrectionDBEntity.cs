using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する補正参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToCorrectionDBEntity : BaseDBEntity {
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
        ///補正年度
        /// </summary>
        public string CorrectionYear { get; set; }

        /// <summary>
        ///補正月
        /// </summary>
        public string CorrectionMonth { get; set; }

        /// <summary>
        ///補正版
        /// </summary>
        public short CorrectionRevision { get; set; }
    }
}
