/*
 * Manages the year, month and revision header rows in M_ExpenseKindAggregateYears. The other DAOs
 * here key their rows by the same kind of year, month and revision. Select lists the enabled
 * headers newest first, and SelectMaxRevision yields the revision number to use for a new header
 * in a given year and month. Insert writes one header and Delete removes one, each as a single
 * parameterised statement run through Dapper.
 */
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using Dapper;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 経費区分集計年度ビュー用テーブルDAO
    /// </summary>
    public class ExpenseKindAggregateYearsDao : BaseDao
    {
        public ExpenseKindAggregateYearsDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Only rows with Enabled true are returned, and no parameters are bound.
        /// </summary>
        public List<ExpenseKindAggregateYearsDBEntity> Select()
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("SELECT");
            stringBuilder.Append(" MEKAY.ExpenseKindAggregateYear AS ExpenseKindAggregateYear,");
            stringBuilder.Append(" MEKAY.ExpenseKindAggregateMonth AS ExpenseKindAggregateMonth,");
            stringBuilder.Append(" MEKAY.ExpenseKindAggregateRevision AS ExpenseKindAggregateRevision,");
            stringBuilder.Append(" MEKAY.Enabled AS Enabled,");
            stringBuilder.Append(" MEKAY.UpdateUserCode AS UpdateUserCode,");
            stringBuilder.Append(" MEKAY.UpdateTimestamp AS UpdateTimestamp");

            stringBuilder.Append(" FROM M_ExpenseKindAggregateYears MEKAY");

            stringBuilder.Append(" WHERE MEKAY.Enabled = True");

            // Year and month are joined as text and compared as strings; for example, "2024" and
            // "04" give "202404", which sorts above "202403". The order follows the calendar only
            // while both parts keep a fixed width. Ties within a month go to the highest revision
            // first.
            stringBuilder.Append(" ORDER BY CONCAT(MEKAY.ExpenseKindAggregateYear, MEKAY.ExpenseKindAggregateMonth) DESC, MEKAY.ExpenseKindAggregateRevision DESC");

            var results = Connection.Query<ExpenseKindAggregateYearsDBEntity>(sql: stringBuilder.ToString(), param: null);

            return results.ToList();
        }

        /// <summary>
        /// Returns the next free revision for a year and month, which is 0 when that month has no
        /// rows yet.
        /// </summary>
        public short SelectMaxRevision(string basicUnitPriceYear, string basicUnitPriceMonth)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("SELECT");
            // With no matching rows, the aggregate still yields one row whose plain column is
            // NULL, so the IF gives 0. With existing revisions 0 and 1, it gives MAX + 1 = 2.
            stringBuilder.Append(" IF(MEKAY.ExpenseKindAggregateRevision IS NULL, 0, MAX(MEKAY.ExpenseKindAggregateRevision) + 1) AS ExpenseKindAggregateRevision");

            stringBuilder.Append(" FROM M_ExpenseKindAggregateYears MEKAY");

            stringBuilder.Append(" WHERE MEKAY.ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            stringBuilder.Append(" AND MEKAY.ExpenseKindAggregateYear = @ExpenseKindAggregateYear");

            // The basicUnitPrice arguments are bound to the ExpenseKindAggregate placeholders;
            // only their position in the signature links them.
            var listValue = new {
                ExpenseKindAggregateYear = basicUnitPriceYear,
                ExpenseKindAggregateMonth = basicUnitPriceMonth
            };

            var results = Connection.Query<ExpenseKindAggregateYearsDBEntity>(sql: stringBuilder.ToString(), param: listValue).ToList();
            // The aggregate query is expected to return exactly one row, so any other count falls
            // back to 0.
            if (results.Count != 1) {
                return 0;
            }
            return results[0].ExpenseKindAggregateRevision;
        }

        /// <summary>
        /// The six placeholders fill the columns by position, so their order must match the table.
        /// </summary>
        public int Insert(ExpenseKindAggregateYearsDBEntity entity)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("INSERT INTO M_ExpenseKindAggregateYears");
            stringBuilder.Append(" VALUES(");
            stringBuilder.Append(" @ExpenseKindAggregateYear,");
            stringBuilder.Append(" @ExpenseKindAggregateMonth,");
            stringBuilder.Append(" @ExpenseKindAggregateRevision,");
            stringBuilder.Append(" @Enabled,");
            stringBuilder.Append(" @UpdateUserCode,");
            stringBuilder.Append(" @UpdateTimestamp)");

            return Connection.Execute(stringBuilder.ToString(), new
            {
                ExpenseKindAggregateYear = entity.ExpenseKindAggregateYear,
                ExpenseKindAggregateMonth = entity.ExpenseKindAggregateMonth,
                ExpenseKindAggregateRevision = entity.ExpenseKindAggregateRevision,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// Deletes only this header row. Regex rows with the same key live in another table and are
        /// removed through ExpenseKindAggregatePDFMatchingRegularExpressionDao.Delete.
        /// </summary>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision)
        {
            var stringBuilder = new StringBuilder();

            stringBuilder.Append("DELETE FROM M_ExpenseKindAggregateYears");
            stringBuilder.Append(" WHERE ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            stringBuilder.Append(" AND ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            stringBuilder.Append(" AND ExpenseKindAggregateYear = @ExpenseKindAggregateYear");

            return Connection.Execute(stringBuilder.ToString(), new
            {
                ExpenseKindAggregateYear = basicUnitPriceYear,
                ExpenseKindAggregateMonth = basicUnitPriceMonth,
                ExpenseKindAggregateRevision = basicUnitPriceRevision
            });
        }
    }
}
