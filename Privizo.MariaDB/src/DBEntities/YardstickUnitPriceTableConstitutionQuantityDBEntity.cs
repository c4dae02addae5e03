using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準単価表構成数量DBEntity
    /// </summary>
    public class YardstickUnitPriceTableConstitutionQuantityDBEntity : CommonColumnDBEntity {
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
        ///構成連番
        /// </summary>
        public short ConstitutionSequence { get; set; }

        /// <summary>
        ///入力方式
        /// </summary>
        public string InputType { get; set; }

        /// <summary>
        ///数量式
        /// </summary>
        public string Formula { get; set; }

        /// <summary>
        ///数量丸め式
        /// </summary>
        public string RoundFormula { get; set; }
    }
}
