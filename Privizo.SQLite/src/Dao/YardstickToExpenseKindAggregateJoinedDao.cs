/*
 * Reads the expense-grouping master rows linked to one yardstick by joining
 * M_ExpenseKindAggregates with C_YardsticksToExpenseKindAggregates across separate database files.
 * Each SelectList call attaches the grouping file as EKA and the yardstick file as Y, runs the
 * join, then detaches both. Every call must therefore pair one attach with one detach on the same
 * connection. The second overload further restricts the link rows to one default-setting value.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Text;
using Privizo.Types;
using System.Linq;
using System.Data.SQLite;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基準書から経費区分集計のデータアクセス。
    /// </summary>
    public class YardstickToExpenseKindAggregateJoinedDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickToExpenseKindAggregateJoinedDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 基準書から経費区分集計を取得する。
        /// </summary>
        /// <param name="yardstickCode">基準書コード。</param>
        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList(string expenseKindAggregateFilePath, string yardstickDBFile, string yardstickCode)
        {
            // Both files are attached before the SELECT because the joined tables are named
            // without a schema prefix. SQLite resolves such names by searching the main database
            // and then the attached ones.
            AttachDatabase(expenseKindAggregateFilePath, yardstickDBFile);

            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MEKA.ExpenseKindAggregateName AS ExpenseKindAggregateName,");
            sql.Append(" MEKA.Remarks AS Remarks,");
            sql.Append(" MEKA.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_ExpenseKindAggregates MEKA");
            // The INNER JOIN drops link rows whose grouping code has no master row, and drops
            // master rows not linked to this yardstick. The result is sorted by the master's
            // DisplayOrder.
            sql.Append(" INNER JOIN C_YardsticksToExpenseKindAggregates CYTEKA");
            sql.Append(" ON MEKA.ExpenseKindAggregateCode = CYTEKA.ExpenseKindAggregateCode");
            sql.Append(" WHERE CYTEKA.YardstickCode = @YardstickCode");
            sql.Append(" ORDER BY MEKA.DisplayOrder");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            // Dapper's Query buffers all rows by default, so the result is fully read before the
            // files are detached below.
            IEnumerable<ExpenseKindAggregateDBEntity> result;
            try
            {
                result = Connection.Query<ExpenseKindAggregateDBEntity>(sql.ToString(), param);
            }
            finally
            {
                // Detaching frees the EKA and Y names so the next call can attach under them again,
                // because SQLite refuses to attach a database under a name already in use.
                DetachDatabase();
            }

            return result;
        }

        /// <summary>
        /// 基準書から経費区分集計を取得する。
        /// </summary>
        /// <param name="yardstickCode">基準書コード。</param>
        public IEnumerable<ExpenseKindAggregateDBEntity> SelectList(string expenseKindAggregateFilePath, string yardstickDBFile, string yardstickCode, long defaultSetting)
        {
            AttachDatabase(expenseKindAggregateFilePath, yardstickDBFile);

            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sql.Append(" MEKA.ExpenseKindAggregateName AS ExpenseKindAggregateName,");
            sql.Append(" MEKA.Remarks AS Remarks,");
            sql.Append(" MEKA.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_ExpenseKindAggregates MEKA");
            sql.Append(" INNER JOIN C_YardsticksToExpenseKindAggregates CYTEKA");
            sql.Append(" ON MEKA.ExpenseKindAggregateCode = CYTEKA.ExpenseKindAggregateCode");
            sql.Append(" WHERE CYTEKA.YardstickCode = @YardstickCode");
            // Only link rows whose DefaultSetting equals the given value take part in the join. If
            // none match, the result is empty.
            sql.Append(" AND CYTEKA.DefaultSetting = @DefaultSetting");
            sql.Append(" ORDER BY MEKA.DisplayOrder");

            var param = new
            {
                YardstickCode = yardstickCode,
                DefaultSetting = defaultSetting
            };

            IEnumerable<ExpenseKindAggregateDBEntity> result;
            try
            {
                result = Connection.Query<ExpenseKindAggregateDBEntity>(sql.ToString(), param);
            }
            finally
            {
                DetachDatabase();
            }

            return result;
        }

        private void AttachDatabase(string expenseKindAggregateFilePath, string yardstickDBFile)
        {
            var sql = new StringBuilder();
            // SQLite's ATTACH takes the file name as an expression, so the paths can be bound as
            // parameters. Both statements are sent in one Execute call.
            sql.Append("ATTACH DATABASE @ExpenseKindAggregateFilePath AS EKA;");
            sql.Append("ATTACH DATABASE @YardstickDBFile AS Y;");

            var param = new
            {
                ExpenseKindAggregateFilePath = expenseKindAggregateFilePath,
                YardstickDBFile = yardstickDBFile
            };

            Connection.Execute(sql.ToString(), param);
        }

        private void DetachDatabase()
        {
            var sql = new StringBuilder();
            // Removes the two names added by AttachDatabase. It has to follow a matching attach,
            // because SQLite reports an error when asked to detach a name that is not attached.
            sql.Append("DETACH EKA;");
            sql.Append("DETACH Y;");

            Connection.Execute(sql.ToString());
        }
    }
}
