using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準共通表DBEntity
    /// </summary>
    public class YardstickCommonTableDBEntity : CommonColumnDBEntity {
        /// <summary>
        ///基準年度
        /// </summary>
        public string YardstickYear { get; set; }

        /// <summary>
        ///基準月
        /// </summary>
        public string YardstickMonth { get; set; }

        /// <summary>
        ///基準版
        /// </summary>
        public short YardstickRevision { get; set; }

        /// <summary>
        ///発注者区分コード
        /// </summary>
        public string YardstickOrdererCategoryCode { get; set; }

        /// <summary>
        ///基準表区分
        /// </summary>
        public string YardstickStandardCategoryCode { get; set; }

        /// <summary>
        ///共通表コード
        /// </summary>
        public string CommonTableCode { get; set; }

        /// <summary>
        ///共通表番号
        /// </summary>
        public string CommonTableNumber { get; set; }

        /// <summary>
        ///共通表タイトル
        /// </summary>
        public string CommonTableTitle { get; set; }

        /// <summary>
        ///表示順番
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
