using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する経費区分参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToExpenseKindDBEntity : BaseDBEntity {
        /// <summary>
        ///単価地区コード
        /// </summary>
        public string UnitPriceDistrictCode { get; set; }

        /// <summary>
        ///単価年度
        /// </summary>
        public string UnitPriceYear { get; set; }

        /// <summary>
        ///単価月
        /// </summary>
        public string UnitPriceMonth { get; set; }

        /// <summary>
        ///単価版
        /// </summary>
        public short UnitPriceRevision { get; set; }

        /// <summary>
        ///経費区分年度
        /// </summary>
        public string ExpenseKindYear { get; set; }

        /// <summary>
        ///経費区分月
        /// </summary>
        public string ExpenseKindMonth { get; set; }

        /// <summary>
        ///経費区分版
        /// </summary>
        public short ExpenseKindRevision { get; set; }

        /// <summary>
        ///経費区分具備コード
        /// </summary>
        public string ExpenseKindCategoryCode { get; set; }

        /// <summary>
        ///経費区分具備名
        /// </summary>
        public string ExpenseKindCategoryName { get; set; }

        /// <summary>
        ///デフォルト
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
