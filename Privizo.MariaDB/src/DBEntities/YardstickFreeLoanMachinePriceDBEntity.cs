using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準無償貸付機械金額DBEntity
    /// </summary>
    public class YardstickFreeLoanMachinePriceDBEntity : CommonColumnDBEntity {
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
        ///経費区分集計コード
        /// </summary>
        public string ExpenseKindAggregateCode { get; set; }

        /// <summary>
        ///自動選択式
        /// </summary>
        public string SelectionFormula { get; set; }

        /// <summary>
        ///入力方式
        /// </summary>
        public string InputType { get; set; }

        /// <summary>
        ///単価式
        /// </summary>
        public string Formula { get; set; }

        /// <summary>
        ///単価丸め式
        /// </summary>
        public string RoundFormula { get; set; }
    }
}
