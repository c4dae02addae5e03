/*
 * Reads and deletes the rows of C_BasicUnitPricesToExpenseKindAggregates that belong to one group,
 * identified by basic unit price year, month, revision and category code. Select maps the selected
 * columns onto BasicUnitPriceToExpenseKindAggregateDBEntity through Dapper and returns the rows as
 * a list. Delete removes the whole group and passes BaseDao's Transaction to Dapper. Select does
 * not pass it.
 */
using System.Collections.Generic;
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Text;
using System.Linq;
using MySql.Data.MySqlClient;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基礎単価別費用項目別集計ダオ
    /// </summary>
    public sealed class BasicUnitPriceToExpenseKindAggregateDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao, which exposes it as Connection along with the
        /// Transaction member that Delete uses.
        /// </summary>
        public BasicUnitPriceToExpenseKindAggregateDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// データ検索
        /// </summary>
        /// <param name="basicUnitPriceYear">基礎単価年</param>
        /// <param name="basicUnitPriceMonth">基礎単価月</param>
        /// <param name="basicUnitPriceRevision">基礎単価修正版数</param>
        /// <param name="basicUnitPriceCategoryCode">基礎単価区分コード</param>
        /// <returns>基礎単価別費用項目別集計リスト</returns>
        public List<BasicUnitPriceToExpenseKindAggregateDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth,
            short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            // Selects seven columns; the AS aliases carry the entity property names that Dapper
            // maps by.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MBUPTEKA.BasicUnitPriceYear AS BasicUnitPriceYear,");
            sql.Append(" MBUPTEKA.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sql.Append(" MBUPTEKA.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sql.Append(" MBUPTEKA.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sql.Append(" MBUPTEKA.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBUPTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MBUPTEKA.DefaultSetting AS DefaultSetting");
            sql.Append(" FROM C_BasicUnitPricesToExpenseKindAggregates MBUPTEKA");
            // The four conditions together select exactly one group; a partial key match returns
            // nothing.
            sql.Append(" WHERE MBUPTEKA.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sql.Append(" AND MBUPTEKA.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND MBUPTEKA.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND MBUPTEKA.BasicUnitPriceYear = @BasicUnitPriceYear");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
            };

            // Returns a materialised list, which is empty when no row matches the four keys.
            return Connection.Query<BasicUnitPriceToExpenseKindAggregateDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="basicUnitPriceYear">基礎単価年</param>
        /// <param name="basicUnitPriceMonth">基礎単価月</param>
        /// <param name="basicUnitPriceRevision">基礎単価修正版数</param>
        /// <param name="basicUnitPriceCategoryCode">基礎単価区分コード</param>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            var sql = new StringBuilder();

            // Removes every row in the group, whatever its BasicUnitPriceCode or
            // ExpenseKindAggregateCode.
            sql.Append("DELETE FROM C_BasicUnitPricesToExpenseKindAggregates");
            sql.Append(" WHERE BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sql.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
            };

            // Passes the Transaction member from BaseDao, so when it holds a transaction on this
            // connection, the delete joins it and is committed or rolled back with it.
            return Connection.Execute(sql.ToString(), param, transaction: Transaction);
        }
    }
}
