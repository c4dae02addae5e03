using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する現場閉補補正参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToSiteClosingCorrectionDBEntity : BaseDBEntity {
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
        ///現場閉補補正年度
        /// </summary>
        public string SiteClosingCorrectionYear { get; set; }

        /// <summary>
        ///現場閉補補正月
        /// </summary>
        public string SiteClosingCorrectionMonth { get; set; }

        /// <summary>
        ///現場閉補補正版
        /// </summary>
        public short SiteClosingCorrectionRevision { get; set; }

        /// <summary>
        ///現場閉補補正発注区分具備コード
        /// </summary>
        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        /// <summary>
        ///現場閉補補正発注区分具備名称
        /// </summary>
        public string SiteClosingCorrectionOrdererCategoryName { get; set; }
    }
}
