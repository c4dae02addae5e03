/*
 * Lists the expense-kind aggregates linked to one machine operation code, optionally narrowed by a
 * DefaultSetting value. It attaches two extra database files to the shared connection, runs a
 * join, and detaches them again. Both SelectList overloads follow the same attach, query and
 * detach order, so the EKA and MO aliases are freed before each call returns.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationToExpenseKindAggregateJoinedDao : Bases.BaseDao
    {
        public MachineOperationToExpenseKindAggregateJoinedDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// The table names in the query are unqualified. SQLite looks for them in the temp and main
        /// databases first and then in attached databases in the order they were attached, so the
        /// rows may come from either file just attached. Dapper's Query buffers its rows by
        /// default, so they are already read when DetachDatabase runs.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList(
            string expenseKindAggregateFilePath,
            string machineOperationDBFile,
            string machineOperationCode)
        {
            AttachDatabase(expenseKindAggregateFilePath, machineOperationDBFile);
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append("    MEKA.ExpenseKindAggregateCode                   AS    ExpenseKindAggregateCode,");
            sql.Append("    MEKA.ExpenseKindAggregateName                   AS    ExpenseKindAggregateName,");
            sql.Append("    MEKA.Remarks                                    AS    Remarks,");
            sql.Append("    MEKA.DisplayOrder                               AS    DisplayOrder");
            sql.Append(" FROM    M_ExpenseKindAggregates MEKA");
            sql.Append(" INNER JOIN C_MachineOperationsToExpenseKindAggregates CMOTEKA");
            sql.Append(" ON      MEKA.ExpenseKindAggregateCode = CMOTEKA.ExpenseKindAggregateCode");
            sql.Append(" WHERE   CMOTEKA.MachineOperationCode = @MachineOperationCode");
            // Rows are sorted by the aggregate's DisplayOrder. Because this is an inner join, an
            // aggregate with two link rows for the same code would be returned twice.
            sql.Append(" ORDER BY    MEKA.DisplayOrder");

            var param = new
            {
                MachineOperationCode = machineOperationCode
            };

            try
            {
                return Connection.Query<ExpenseKindAggregateDBEntity>(sql.ToString(), param);
            }
            finally
            {
                DetachDatabase();
            }
        }

        /// <summary>
        /// This is the same join as the other overload with one more condition. Only link rows
        /// whose DefaultSetting equals the given value are kept, so an aggregate linked to this
        /// operation with a different setting is left out.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList(
            string expenseKindAggregateFilePath,
            string machineOperationDBFile,
            string machineOperationCode,
            long defaultSetting)
        {
            AttachDatabase(expenseKindAggregateFilePath, machineOperationDBFile);
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append("    MEKA.ExpenseKindAggregateCode                   AS    ExpenseKindAggregateCode,");
            sql.Append("    MEKA.ExpenseKindAggregateName                   AS    ExpenseKindAggregateName,");
            sql.Append("    MEKA.Remarks                                    AS    Remarks,");
            sql.Append("    MEKA.DisplayOrder                               AS    DisplayOrder");
            sql.Append(" FROM    M_ExpenseKindAggregates MEKA");
            sql.Append(" INNER JOIN C_MachineOperationsToExpenseKindAggregates CMOTEKA");
            sql.Append(" ON      MEKA.ExpenseKindAggregateCode = CMOTEKA.ExpenseKindAggregateCode");
            sql.Append(" WHERE   CMOTEKA.MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND     CMOTEKA.DefaultSetting       = @DefaultSetting");
            sql.Append(" ORDER BY    MEKA.DisplayOrder");

            var param = new
            {
                MachineOperationCode = machineOperationCode,
                DefaultSetting = defaultSetting
            };

            try
            {
                return Connection.Query<ExpenseKindAggregateDBEntity>(sql.ToString(), param);
            }
            finally
            {
                DetachDatabase();
            }
        }

        /// <summary>
        /// Both ATTACH statements run in one Execute. Each path has its single quotes doubled so it
        /// stays inside the SQL string literal; for example, a folder named it's is written as
        /// it''s. ATTACH fails while EKA or MO is still attached, so every attach must be followed
        /// by DetachDatabase before the next call.
        /// </summary>
        private void AttachDatabase(
            string expenseKindAggregateFilePath,
            string machineOperationDBFile)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append($"ATTACH DATABASE '{expenseKindAggregateFilePath?.Replace("'", "''")}' AS EKA;");
            sql.Append($"ATTACH DATABASE '{machineOperationDBFile?.Replace("'", "''")}' AS MO;");
            Connection.Execute(sql.ToString());
        }

        /// <summary>
        /// This detaches by the same aliases AttachDatabase used, so renaming an alias in one
        /// method needs the same change in the other.
        /// </summary>
        private void DetachDatabase()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DETACH EKA;");
            sql.Append("DETACH MO;");
            Connection.Execute(sql.ToString());
        }
    }
}
