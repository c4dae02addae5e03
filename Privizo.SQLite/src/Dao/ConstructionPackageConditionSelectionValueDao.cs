/*
 * Bulk-inserts condition selection values into M_ConstructionPackageConditionSelectionValues, each
 * keyed by package code, condition code and node; there is no read method. Insert takes the list,
 * the transaction given at construction and a cancellation token, and returns the affected-row
 * count as a task.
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
    /// <summary>
    /// 工事パッケージ条件選択値Dao
    /// </summary>
    public class ConstructionPackageConditionSelectionValueDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageConditionSelectionValueDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageConditionSelectionValueDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Insert

        /// <summary>
        /// 登録します
        /// </summary>
        /// <param name="entities">一覧</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageConditionSelectionValueDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackageConditionSelectionValues");
            // With no column list, the four parameters fill the table's columns in declared order.
            // Adding or reordering a column in the table means changing this list.
            query.Append(" VALUES(");
            query.Append(" @ConstructionPackageCode,");
            query.Append(" @ConditionCode,");
            query.Append(" @Node,");
            query.Append(" @SelectionValue)");

            // The whole entity list is passed as the parameter set. Each element supplies
            // @ConstructionPackageCode, @ConditionCode, @Node and @SelectionValue by property
            // name.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }

        #endregion

    }
}
