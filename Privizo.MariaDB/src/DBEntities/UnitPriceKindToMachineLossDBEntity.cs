using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する機械損料参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToMachineLossDBEntity : BaseDBEntity {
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
        ///機械損料年度
        /// </summary>
        public string MachineLossYear { get; set; }

        /// <summary>
        ///機械損料月
        /// </summary>
        public string MachineLossMonth { get; set; }

        /// <summary>
        ///機械損料版
        /// </summary>
        public short MachineLossRevision { get; set; }

        /// <summary>
        ///機械損料具備コード
        /// </summary>
        public string MachineLossCategoryCode { get; set; }

        /// <summary>
        ///機械損料具備名
        /// </summary>
        public string MachineLossCategoryName { get; set; }
    }
}
