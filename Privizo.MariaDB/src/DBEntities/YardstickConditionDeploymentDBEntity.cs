using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準条件配置DBEntity
    /// </summary>
    public class YardstickConditionDeploymentDBEntity : CommonColumnDBEntity {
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
        ///対象価格表コード
        /// </summary>
        public string TargetPriceTableCode { get; set; }

        /// <summary>
        ///対象価格表タイプ
        /// </summary>
        public string TargetPriceTableType { get; set; }

        /// <summary>
        ///対象条件コード
        /// </summary>
        public string TargetConditionCode { get; set; }

        /// <summary>
        ///対象条件項目コード
        /// </summary>
        public string TargetConditionItemCode { get; set; }

        /// <summary>
        ///手入力された値
        /// </summary>
        public string TextInputValue { get; set; }

        /// <summary>
        ///基礎単価コード
        /// </summary>
        public string BasicUnitPriceCode { get; set; }

        /// <summary>
        ///名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///規格略称
        /// </summary>
        public string StandardName { get; set; }

        /// <summary>
        ///単位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        ///数量
        /// </summary>
        public decimal Quantity { get; set; }

        /// <summary>
        ///単価
        /// </summary>
        public decimal UnitPrice { get; set; }
    }
}
