using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準条件非活性条件付随DBEntity
    /// </summary>
    public class YardstickConditionDisableConditionDBEntity : CommonColumnDBEntity {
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
        ///非活性条件連番
        /// </summary>
        public short DisableConditionSequence { get; set; }

        /// <summary>
        ///非活性条件式
        /// </summary>
        public string DisableConditionFormula { get; set; }

        /// <summary>
        ///非活性条件コード
        /// </summary>
        public string DisableConditionCode { get; set; }

        /// <summary>
        ///非活性条件項目コード
        /// </summary>
        public string DisableConditionItemCode { get; set; }
    }
}
