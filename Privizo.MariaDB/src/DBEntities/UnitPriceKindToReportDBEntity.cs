using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する帳票参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToReportDBEntity : BaseDBEntity {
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
        ///帳票年度
        /// </summary>
        public string ReportYear { get; set; }

        /// <summary>
        ///帳票月
        /// </summary>
        public string ReportMonth { get; set; }

        /// <summary>
        ///帳票版
        /// </summary>
        public short ReportRevision { get; set; }

        /// <summary>
        ///帳票区分具備コード
        /// </summary>
        public string ReportCategoryCode { get; set; }

        /// <summary>
        ///帳票区分具備名称
        /// </summary>
        public string ReportCategoryName { get; set; }

        /// <summary>
        ///優先度
        /// </summary>
        public short Priority { get; set; }
    }
}
