using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準補正設定式DBEntity
    /// </summary>
    public class YardstickCorrectionConditionDBEntity : CommonColumnDBEntity {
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
        ///補正設定式連番
        /// </summary>
        public short CorrectionConditionSequence { get; set; }

        /// <summary>
        ///補正対象構成連番
        /// </summary>
        public short CorrectionTargetConstitutionSequence { get; set; }

        /// <summary>
        ///補正対象基礎単価コード式
        /// </summary>
        public string CorrectionTargetBasicUnitPriceCodeFormula { get; set; }

        /// <summary>
        ///補正コード式
        /// </summary>
        public string CorrectionCodeFormula { get; set; }

        /// <summary>
        ///補正値式
        /// </summary>
        public string CorrectionValueFormula { get; set; }
    }
}
