using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities {
    /// <summary>
    ///単価表種類に対する経費区分集計参照定義テーブルDBEntity
    /// </summary>
    public class UnitPriceKindToExpenseKindAggregateDBEntity : BaseDBEntity {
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
        ///経費区分集計年度
        /// </summary>
        public string ExpenseKindAggregateYear { get; set; }

        /// <summary>
        ///経費区分集計月
        /// </summary>
        public string ExpenseKindAggregateMonth { get; set; }

        /// <summary>
        ///経費区分集計版
        /// </summary>
        public short ExpenseKindAggregateRevision { get; set; }
    }
}
