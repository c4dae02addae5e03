using System;
using Dapper;
using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///基準DBEntity
    /// </summary>
    public class YardstickDBEntity : CommonColumnDBEntity {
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
        ///基準表示コード
        /// </summary>
        public string YardstickDisplayCode { get; set; }

        /// <summary>
        ///基準名
        /// </summary>
        public string YardstickName { get; set; }

        /// <summary>
        ///基準名カナ
        /// </summary>
        public string YardstickNameKana { get; set; }

        /// <summary>
        ///基準名称の略称
        /// </summary>
        public string YardstickNameAlias { get; set; }

        /// <summary>
        ///基準規格略称
        /// </summary>
        public string YardstickStandardName { get; set; }

        /// <summary>
        ///基準表の種類
        /// </summary>
        public short PriceTableType { get; set; }

        /// <summary>
        ///単位式
        /// </summary>
        public string UnitFormula { get; set; }

        /// <summary>
        ///単価丸め式
        /// </summary>
        public string UnitPriceRoundFormula { get; set; }

        /// <summary>
        ///備考欄
        /// </summary>
        public string Document { get; set; }

        /// <summary>
        ///更新日時
        /// </summary>
        public DateTime UpdateDate { get; set; }

        /// <summary>
        ///作成時年月
        /// </summary>
        public DateTime StatementYearMonth { get; set; }

        /// <summary>
        ///条件式おける項目表示の備考
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        ///表示順番
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
