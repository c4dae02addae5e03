using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準条件入力値DBEntity
    /// </summary>
    public class YardstickConditionInputValueDBEntity : CommonColumnDBEntity {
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
        ///ノード
        /// </summary>
        public long Node { get; set; }

        /// <summary>
        ///初期入力値式
        /// </summary>
        public string DefaultInputValueFormula { get; set; }

        /// <summary>
        ///プレースホルダー式
        /// </summary>
        public string PlaceHolderValueFormula { get; set; }

        /// <summary>
        ///入力チェック式
        /// </summary>
        public string InputCheckFormula { get; set; }
    }
}
