/*
 * Bulk-inserts expense kind remarks into M_ExpenseKindRemarks. The class can only be built with a
 * transaction, and Insert passes that transaction with every write.
 */
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public class ExpenseKindRemarksDao : BaseDao
    {
        public ExpenseKindRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 経費内訳備考を挿入します
        /// </summary>
        /// <param name="entities">経費内訳備考一覧</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>影響を受けた行数</returns>
        public Task<int> Insert(IList<ExpenseKindRemarksDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            // With no column list, the values bind in table column order: code, remarks sequence,
            // then remark text. Dapper executes once per entity and returns the summed row count.
            sql.Append("INSERT INTO M_ExpenseKindRemarks");
            sql.Append(" VALUES(");
            sql.Append(" @ExpenseKindCode,");
            sql.Append(" @ExpenseKindRemarksSequence,");
            sql.Append(" @Remarks)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
