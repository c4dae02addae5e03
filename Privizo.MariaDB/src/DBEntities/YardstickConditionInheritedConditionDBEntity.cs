using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準条件参照条件DBEntity
    /// </summary>
    public class YardstickConditionInheritedConditionDBEntity : CommonColumnDBEntity {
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
        ///条件コード
        /// </summary>
        public string ConditionCode { get; set; }

        /// <summary>
        ///条件項目コード
        /// </summary>
        public string ConditionItemCode { get; set; }

        /// <summary>
        ///参照先価格表の種類
        /// </summary>
        public string InheritedPriceTableType { get; set; }

        /// <summary>
        ///参照先価格表コード
        /// </summary>
        public string InheritedPriceTableCode { get; set; }

        /// <summary>
        ///参照先条件コード
        /// </summary>
        public string InheritedConditionCode { get; set; }

        /// <summary>
        ///参照先条件項目コード
        /// </summary>
        public string InheritedConditionItemCode { get; set; }
    }
}
