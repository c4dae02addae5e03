using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準単価表構成DBEntity
    /// </summary>
    public class YardstickUnitPriceTableConstitutionDBEntity : CommonColumnDBEntity {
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
        ///摘要
        /// </summary>
        public string ConstitutionName { get; set; }

        /// <summary>
        ///摘要数値
        /// </summary>
        public string ConstitutionStandardName { get; set; }

        /// <summary>
        ///単位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        ///数量
        /// </summary>
        public string Quantity { get; set; }

        /// <summary>
        ///規格
        /// </summary>
        public string Summary { get; set; }

        /// <summary>
        ///参照先種別
        /// </summary>
        public string ReferenceType { get; set; }

        /// <summary>
        ///参照先コード式
        /// </summary>
        public string ReferenceCodeFormula { get; set; }

        /// <summary>
        ///摘要式
        /// </summary>
        public string ConstitutionNameFormula { get; set; }

        /// <summary>
        ///摘要数値式
        /// </summary>
        public string ConstitutionStandardNameFormula { get; set; }

        /// <summary>
        ///単位式
        /// </summary>
        public string UnitFormula { get; set; }

        /// <summary>
        ///非表示設定式
        /// </summary>
        public string HiddenFormula { get; set; }

        /// <summary>
        ///表示順番
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
