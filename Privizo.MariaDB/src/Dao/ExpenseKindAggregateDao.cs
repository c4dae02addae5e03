/*
 * Reads, adds and deletes the rows of M_ExpenseKindAggregates for one year, month and revision,
 * using Dapper on the connection supplied to the constructor. Select returns the enabled rows of a
 * period sorted by DisplayOrder. Insert appends one row ordered after the period's current highest
 * display order. Delete clears the whole period at once rather than a single code. SQL text is
 * built with a StringBuilder, and all values are bound as named parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;

using MySql.Data.MySqlClient;

using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public class ExpenseKindAggregateDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// Nothing is stored here; BaseDao holds the connection that Connection returns.
        /// </summary>
        public ExpenseKindAggregateDao(MySqlConnection connection) : base(connection)
        {
        }
        #endregion

        #region S E L E C T

        /// <summary>
        /// Returns the enabled aggregates of one period in ascending DisplayOrder, or an empty list
        /// when the period has none. Rows sharing the same display order come back in no fixed
        /// order relative to each other.
        /// </summary>
        public List<ExpenseKindAggregateDBEntity> Select
        (
            string expenseKindAggregateYear,
            string expenseKindAggregateMonth,
            Int16 expenseKindAggregateRevision
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MEKA.ExpenseKindAggregateYear AS ExpenseKindAggregateYear,");
            sql.Append(" MEKA.ExpenseKindAggregateMonth AS ExpenseKindAggregateMonth,");
            sql.Append(" MEKA.ExpenseKindAggregateRevision AS ExpenseKindAggregateRevision,");
            sql.Append(" MEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MEKA.ExpenseKindAggregateName AS ExpenseKindAggregateName,");
            sql.Append(" MEKA.Remarks AS Remarks,");
            sql.Append(" MEKA.DisplayOrder AS DisplayOrder,");
            sql.Append(" MEKA.ExpenseKindAggregateType AS ExpenseKindAggregateType,");
            sql.Append(" MEKA.Enabled AS Enabled,");
            sql.Append(" MEKA.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MEKA.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ExpenseKindAggregates MEKA");
            sql.Append(" WHERE MEKA.Enabled = True");
            // These conditions use bare column names; they resolve to MEKA because it is the only
            // table in the FROM clause.
            sql.Append(" AND ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            sql.Append(" AND ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            sql.Append(" AND ExpenseKindAggregateYear = @ExpenseKindAggregateYear");
            sql.Append(" ORDER BY MEKA.DisplayOrder");

            return Connection.Query<ExpenseKindAggregateDBEntity>
            (
                sql.ToString(),
                new
                {
                    ExpenseKindAggregateYear = expenseKindAggregateYear,
                    ExpenseKindAggregateMonth = expenseKindAggregateMonth,
                    ExpenseKindAggregateRevision = expenseKindAggregateRevision
                }
                // buffered #true represent that Dapper read all data from server once.
            ).ToList();
        }
        #endregion

        #region I N S E R T

        /// <summary>
        /// Adds one aggregate and returns the affected-row count. The VALUES list is positional, so
        /// it must follow the table's column order: Remarks before the display order, and
        /// ExpenseKindAggregateType after it.
        /// </summary>
        public int Insert(ExpenseKindAggregateDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_ExpenseKindAggregates");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindAggregateYear,");
            sql.Append(" @ExpenseKindAggregateMonth,");
            sql.Append(" @ExpenseKindAggregateRevision,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @ExpenseKindAggregateName,");
            sql.Append(" @Remarks,");
            // The stored DisplayOrder comes from this subquery: one past the period's highest
            // existing order, or 1 for the period's first row. For example, a period holding
            // orders 1 to 4 gives the new row 5. Disabled rows are included when taking the
            // maximum.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MEKA.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_ExpenseKindAggregates MEKA");
            sql.Append(" WHERE MEKA.ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            sql.Append(" AND MEKA.ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            sql.Append(" AND MEKA.ExpenseKindAggregateYear = @ExpenseKindAggregateYear),");
            sql.Append(" @ExpenseKindAggregateType,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ExpenseKindAggregateYear = entity.ExpenseKindAggregateYear,
                    ExpenseKindAggregateMonth = entity.ExpenseKindAggregateMonth,
                    ExpenseKindAggregateRevision = entity.ExpenseKindAggregateRevision,
                    ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                    ExpenseKindAggregateName = entity.ExpenseKindAggregateName,
                    Remarks = entity.Remarks,
                    DisplayOrder = entity.DisplayOrder,
                    ExpenseKindAggregateType = entity.ExpenseKindAggregateType,
                    Enabled = entity.Enabled,
                    UpdateUserCode = entity.UpdateUserCode,
                    UpdateTimestamp = entity.UpdateTimestamp
                }
            );
        }
        #endregion

        #region D E L E T E
        /// <summary>
        /// Removes every aggregate of the given year, month and revision, whatever its code or
        /// Enabled flag, and returns how many rows were deleted; 0 means the period held none.
        /// </summary>
        public int Delete
        (
            string expenseKindAggregateYear,
            string expenseKindAggregateMonth,
            Int16 expenseKindAggregateRevision
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_ExpenseKindAggregates");
            sql.Append(" WHERE ExpenseKindAggregateRevision = @ExpenseKindAggregateRevision");
            sql.Append(" AND ExpenseKindAggregateMonth = @ExpenseKindAggregateMonth");
            sql.Append(" AND ExpenseKindAggregateYear = @ExpenseKindAggregateYear");

            return Connection.Execute
            (
                sql.ToString(),
                new
                {
                    ExpenseKindAggregateYear = expenseKindAggregateYear,
                    ExpenseKindAggregateMonth = expenseKindAggregateMonth,
                    ExpenseKindAggregateRevision = expenseKindAggregateRevision
                }
            );
        }

        #endregion
    }
}
