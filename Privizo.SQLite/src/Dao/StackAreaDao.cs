/*
 * Bulk-inserts the aggregation area tables: the area list and the node hierarchy that places areas
 * under parent nodes with a display order. Both writers hand a list of entities, the inherited
 * Transaction and a cancellation token to DaoExtension.ExecuteAsync, and return its Task
 * unawaited. Nothing here reads or updates; reading the joined hierarchy is done by
 * StackAreaHierarchyExtensionDao.
 */
#region

using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

#endregion

namespace Privizo.SQLite.Dao
{
    /// <summary>
    ///     集計区分マスタデータアクセスオブジェクト
    /// </summary>
    public sealed class StackAreaDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public StackAreaDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public StackAreaDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(
            connection, transaction)
        {
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> InsertStackAreaHierarchy(IList<StackAreaHierarchyDBEntity> entities,
            CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_StackAreaHierarchies");
            // There is no column list, so the four values fill the table's columns in their
            // declared order. The table must have exactly four columns in the order Node,
            // ParentNode, StackAreaCode, DisplayOrder.
            builder.Append(" VALUES");
            builder.Append(" (");
            builder.Append(" @Node,");
            builder.Append(" @ParentNode,");
            builder.Append(" @StackAreaCode,");
            builder.Append(" @DisplayOrder");
            builder.Append(" )");
            // The Task is returned without awaiting. Callers must await it before committing the
            // Transaction, or rows may be missing from the commit.
            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> InsertStackArea(IList<StackAreaDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_StackAreas");
            // Like the hierarchy insert, this relies on M_StackAreas having exactly three columns
            // in the order code, name, type; adding a column to the table makes this statement
            // fail.
            builder.Append(" VALUES");
            builder.Append(" (");
            builder.Append(" @StackAreaCode,");
            builder.Append(" @StackAreaName,");
            builder.Append(" @StackAreaType");
            builder.Append(" )");
            // Hierarchy rows point at areas by StackAreaCode, and StackAreaHierarchyExtensionDao
            // joins on that code. Inserting both lists gives hierarchy nodes that the join can
            // resolve.
            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
