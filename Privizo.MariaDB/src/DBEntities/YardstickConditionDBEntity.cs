using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準条件DBEntity
    /// </summary>
    public class YardstickConditionDBEntity : CommonColumnDBEntity {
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
        ///親ノード
        /// </summary>
        public long ParentNode { get; set; }

        /// <summary>
        ///条件項目表示コード
        /// </summary>
        public string ConditionItemDisplayCode { get; set; }

        /// <summary>
        ///条件項目コード
        /// </summary>
        public string ConditionItemCode { get; set; }

        /// <summary>
        ///条件タイトル
        /// </summary>
        public string ConditionTitle { get; set; }

        /// <summary>
        ///条件タイトル略称
        /// </summary>
        public string ConditionTitleAlias { get; set; }

        /// <summary>
        ///入力方式
        /// </summary>
        public string InputType { get; set; }

        /// <summary>
        ///条件変換データ
        /// </summary>
        public string ConditionConvertData { get; set; }

        /// <summary>
        ///推奨式
        /// </summary>
        public string RecommendFormula { get; set; }

        /// <summary>
        ///PDFマッチング対象外
        /// </summary>
        public bool CanNotPDFMatching { get; set; }

        /// <summary>
        ///注釈
        /// </summary>
        public string Annotation { get; set; }

        /// <summary>
        ///表示順番
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
