using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準PDF条件詳細DBEntity
    /// </summary>
    public class YardstickPDFConditionDetailDBEntity : CommonColumnDBEntity {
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
        ///基準コード
        /// </summary>
        public string YardstickCode { get; set; }

        /// <summary>
        ///条件連番
        /// </summary>
        public short ConditionSequence { get; set; }

        /// <summary>
        ///条件コード
        /// </summary>
        public string ConditionCode { get; set; }

        /// <summary>
        ///条件項目コード
        /// </summary>
        public string ConditionItemCode { get; set; }

        /// <summary>
        ///条件タイトル正規表現
        /// </summary>
        public string ConditionTitleRegex { get; set; }
    }
}
