/*
 * Manages M_ExpenseKindYears, where each row is one revision for a year and month, with an enabled
 * flag and update audit columns. Both Select overloads return only enabled rows: one lists all of
 * them by descending period and revision, the other returns one exact key. SelectMaxRevision
 * computes the next revision number for a period over all rows, enabled or not. Insert and Delete
 * write a single key as given, and all SQL runs through Dapper on the base class connection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public class ExpenseKindYearsDao : BaseDao
    {
        public ExpenseKindYearsDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Lists every enabled revision. Year and month are concatenated and compared as text:
        /// "2024" and "04" give "202404", which sorts above "202403". Ties on period are broken by
        /// revision descending, so revision 2 comes before revision 1.
        /// </summary>
        public List<ExpenseKindYearsDBEntity> Select()
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.Append(" MEKY.ExpenseKindYear AS ExpenseKindYear,");
            builder.Append(" MEKY.ExpenseKindMonth AS ExpenseKindMonth,");
            builder.Append(" MEKY.ExpenseKindRevision AS ExpenseKindRevision,");
            builder.Append(" MEKY.Enabled AS Enabled,");
            builder.Append(" MEKY.UpdateUserCode AS UpdateUserCode,");
            builder.Append(" MEKY.UpdateTimestamp AS UpdateTimestamp");
            builder.Append(" FROM M_ExpenseKindYears MEKY");
            builder.Append(" WHERE MEKY.Enabled = True");
            builder.Append(" ORDER BY CONCAT(MEKY.ExpenseKindYear, MEKY.ExpenseKindMonth) DESC, MEKY.ExpenseKindRevision DESC");

            return Connection.Query<ExpenseKindYearsDBEntity>(builder.ToString()).ToList();
        }

        /// <summary>
        /// Returns the enabled rows for one exact year, month and revision. The list is empty when
        /// nothing matches or when the matching row is disabled.
        /// </summary>
        public List<ExpenseKindYearsDBEntity> Select(
            string expenseKindYear,
            string expenseKindMonth,
            short expenseKindRevision)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.Append(" MEKY.ExpenseKindYear AS ExpenseKindYear,");
            builder.Append(" MEKY.ExpenseKindMonth AS ExpenseKindMonth,");
            builder.Append(" MEKY.ExpenseKindRevision AS ExpenseKindRevision,");
            builder.Append(" MEKY.Enabled AS Enabled,");
            builder.Append(" MEKY.UpdateUserCode AS UpdateUserCode,");
            builder.Append(" MEKY.UpdateTimestamp AS UpdateTimestamp");
            builder.Append(" FROM M_ExpenseKindYears MEKY");
            builder.Append(" WHERE MEKY.Enabled = True");
            builder.Append(" AND MEKY.ExpenseKindRevision = @ExpenseKindRevision");
            builder.Append(" AND MEKY.ExpenseKindMonth = @ExpenseKindMonth");
            builder.Append(" AND MEKY.ExpenseKindYear = @ExpenseKindYear");

            var para = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
            };

            return Connection.Query<ExpenseKindYearsDBEntity>(builder.ToString(), para).ToList();
        }

        /// <summary>
        /// Returns the revision number a new row for the period should take, not the current
        /// maximum. The query aggregates without GROUP BY, so it yields one row even when nothing
        /// matches; the non-aggregated revision column is then NULL and IF returns 0. Otherwise MAX
        /// plus one is returned, so existing revisions 0 and 1 give 2. Disabled rows are counted as
        /// well, so a new revision is numbered past them too.
        /// </summary>
        public short SelectMaxRevision(string expenseKindYear, string expenseKindMonth)
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.Append(" IF(MEKY.ExpenseKindRevision IS NULL, 0, MAX(MEKY.ExpenseKindRevision) + 1) AS ExpenseKindRevision");
            builder.Append(" FROM M_ExpenseKindYears MEKY");
            builder.Append(" WHERE MEKY.ExpenseKindMonth = @ExpenseKindMonth");
            builder.Append(" AND MEKY.ExpenseKindYear = @ExpenseKindYear");

            var para = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
            };

            // The single aliased column is mapped onto ExpenseKindRevision of the entity type,
            // which here only carries that one value.
            var entities = Connection.Query<ExpenseKindYearsDBEntity>(builder.ToString(), para).ToList();

            // The aggregate query is expected to give exactly one row; any other count falls back
            // to revision 0.
            if (entities.Count != 1)
            {
                return 0;
            }

            return entities[0].ExpenseKindRevision;
        }

        /// <summary>
        /// Inserts one revision row with the six values in table column order, since no column list
        /// is named. SelectMaxRevision supplies the next free revision number for a period.
        /// </summary>
        public int Insert(ExpenseKindYearsDBEntity entity)
        {
            var builder = new StringBuilder();

            builder.Append("INSERT INTO M_ExpenseKindYears");
            builder.Append(" VALUES(");
            builder.Append(" @ExpenseKindYear,");
            builder.Append(" @ExpenseKindMonth,");
            builder.Append(" @ExpenseKindRevision,");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            var para = new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            return Connection.Execute(builder.ToString(), para);
        }

        /// <summary>
        /// Deletes the row for one year, month and revision regardless of its Enabled flag. Rows in
        /// other tables keyed by the same period are not touched here.
        /// </summary>
        public int Delete(string expenseKindYear, string expenseKindMonth, short expenseKindRevision)
        {
            var builder = new StringBuilder();

            builder.Append("DELETE FROM M_ExpenseKindYears");
            builder.Append(" WHERE ExpenseKindRevision = @ExpenseKindRevision");
            builder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            builder.Append(" AND ExpenseKindYear = @ExpenseKindYear");

            var para = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
            };

            return Connection.Execute(builder.ToString(), para);
        }
    }
}
