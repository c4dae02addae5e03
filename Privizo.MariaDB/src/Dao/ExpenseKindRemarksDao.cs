/*
 * Reads, adds and deletes remark rows in M_ExpenseKindRemarks, each tied to one year, month,
 * revision, category code and expense kind code. Select returns all remarks of a category ordered
 * by sequence, and Delete removes every remark of one kind code. Insert gives the new row the next
 * sequence number within its kind by embedding the subquery that GetQuerySequence builds. All SQL
 * is built as text with named parameters, which Dapper fills from anonymous objects and runs on
 * the connection passed to the base class.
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
    /// <summary>
    /// Keeps no state beyond the connection handed to the base class; each method builds its SQL
    /// text afresh on every call.
    /// </summary>
    public class ExpenseKindRemarksDao : BaseDao
    {
        public ExpenseKindRemarksDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Returns the remarks of every expense kind code in one category for one year, month and
        /// revision, or an empty list when none match. Rows are sorted by sequence only, so remarks
        /// of different kind codes that share a sequence number come out in no set order. Enabled
        /// is returned, not filtered on.
        /// </summary>
        public List<ExpenseKindRemarksDBEntity> Select(
            string expenseKindYear,
            string expenseKindMonth,
            short expenseKindRevision,
            string expenseKindCategoryCode)
        {
            var builder = new StringBuilder();

            // The AS aliases equal the entity's property names, which is how Dapper maps each
            // column onto ExpenseKindRemarksDBEntity.
            builder.Append("SELECT");
            builder.Append(" MEKR.ExpenseKindYear AS ExpenseKindYear,");
            builder.Append(" MEKR.ExpenseKindMonth AS ExpenseKindMonth,");
            builder.Append(" MEKR.ExpenseKindRevision AS ExpenseKindRevision,");
            builder.Append(" MEKR.ExpenseKindCategoryCode AS ExpenseKindCategoryCode,");
            builder.Append(" MEKR.ExpenseKindCode AS ExpenseKindCode,");
            builder.Append(" MEKR.ExpenseKindRemarksSequence AS ExpenseKindRemarksSequence,");
            builder.Append(" MEKR.Remarks AS Remarks,");
            builder.Append(" MEKR.Enabled AS Enabled,");
            builder.Append(" MEKR.UpdateUserCode AS UpdateUserCode,");
            builder.Append(" MEKR.UpdateTimestamp AS UpdateTimestamp");
            builder.Append(" FROM M_ExpenseKindRemarks MEKR");
            builder.Append(" WHERE MEKR.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            builder.Append(" AND MEKR.ExpenseKindRevision = @ExpenseKindRevision");
            builder.Append(" AND MEKR.ExpenseKindMonth = @ExpenseKindMonth");
            builder.Append(" AND MEKR.ExpenseKindYear = @ExpenseKindYear");
            builder.Append(" ORDER BY MEKR.ExpenseKindRemarksSequence");

            var para = new
            {
                ExpenseKindCategoryCode = expenseKindCategoryCode,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindYear = expenseKindYear,
            };

            return Connection.Query<ExpenseKindRemarksDBEntity>(builder.ToString(), para).ToList();
        }

        /// <summary>
        /// Inserts one remark with no column list, so the ten values must stay in the table's
        /// column order. The stored sequence is computed in SQL: it is the highest sequence already
        /// stored for the same year, month, revision, category and kind code plus one, or 1 when
        /// there is none. For example, existing sequences 1, 2 and 5 give 6. The subquery reads its
        /// key parameters from the same parameter object.
        /// </summary>
        public int Insert(ExpenseKindRemarksDBEntity entity)
        {
            var builder = new StringBuilder();

            builder.Append("INSERT INTO M_ExpenseKindRemarks");
            builder.Append(" VALUES ");
            builder.Append("(@ExpenseKindYear,");
            builder.Append(" @ExpenseKindMonth,");
            builder.Append(" @ExpenseKindRevision,");
            builder.Append(" @ExpenseKindCategoryCode,");
            builder.Append(" @ExpenseKindCode,");
            // The parentheses make the SELECT a scalar subquery inside the VALUES list.
            builder.Append(" (" + GetQuerySequence() + "),");
            builder.Append(" @Remarks,");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            var para = new
            {
                ExpenseKindYear = entity.ExpenseKindYear,
                ExpenseKindMonth = entity.ExpenseKindMonth,
                ExpenseKindRevision = entity.ExpenseKindRevision,
                ExpenseKindCategoryCode = entity.ExpenseKindCategoryCode,
                ExpenseKindCode = entity.ExpenseKindCode,
                ExpenseKindRemarksSequence = entity.ExpenseKindRemarksSequence,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            return Connection.Execute(builder.ToString(), para);
        }

        /// <summary>
        /// Deletes all remarks of one expense kind code, across every sequence number, and returns
        /// the number of rows removed, which is 0 when nothing matched.
        /// </summary>
        public int Delete(
            string expenseKindYear,
            string expenseKindMonth,
            short expenseKindRevision,
            string expenseKindCategoryCode,
            string expenseKindCode)
        {
            var builder = new StringBuilder();

            builder.Append("DELETE FROM M_ExpenseKindRemarks");
            builder.Append(" WHERE ExpenseKindCode = @ExpenseKindCode");
            builder.Append(" AND ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            builder.Append(" AND ExpenseKindRevision = @ExpenseKindRevision");
            builder.Append(" AND ExpenseKindMonth = @ExpenseKindMonth");
            builder.Append(" AND ExpenseKindYear = @ExpenseKindYear");

            var para = new
            {
                ExpenseKindYear = expenseKindYear,
                ExpenseKindMonth = expenseKindMonth,
                ExpenseKindRevision = expenseKindRevision,
                ExpenseKindCategoryCode = expenseKindCategoryCode,
                ExpenseKindCode = expenseKindCode,
            };

            return Connection.Execute(builder.ToString(), para);
        }

        /// <summary>
        /// Only builds SQL text and runs nothing, so the text works only inside a statement whose
        /// parameters supply all five key fields. MAX plus one is NULL when no row matches, and
        /// COALESCE turns that into 1.
        /// </summary>
        private string GetQuerySequence()
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.Append(" COALESCE(MAX(MEKR.ExpenseKindRemarksSequence) + 1, 1) AS ExpenseKindRemarksSequence");
            builder.Append(" FROM M_ExpenseKindRemarks MEKR");
            builder.Append(" WHERE MEKR.ExpenseKindCode = @ExpenseKindCode");
            builder.Append(" AND MEKR.ExpenseKindCategoryCode = @ExpenseKindCategoryCode");
            builder.Append(" AND MEKR.ExpenseKindRevision = @ExpenseKindRevision");
            builder.Append(" AND MEKR.ExpenseKindMonth = @ExpenseKindMonth");
            builder.Append(" AND MEKR.ExpenseKindYear = @ExpenseKindYear");

            return builder.ToString();
        }
    }
}
