/*
 * Bulk-inserts construction package common table headers, each with a code, a number, a title and
 * a display order. The rows go in under the transaction supplied to the two-argument constructor,
 * and nothing here reads them back.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Dapper;
    using Privizo.SQLite.DBEntities;
    using Privizo.SQLite.Dao.Bases;

    /// <summary>
    /// 工事パッケージ共通テーブルデータアクセスクラス。
    /// </summary>
    public class ConstructionPackageCommonTableDao : BaseDao
    {
        /// <summary>
        /// <see cref="ConstructionPackageCommonTableDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public ConstructionPackageCommonTableDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// <see cref="ConstructionPackageCommonTableDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        /// <param name="transaction">SQLiteトランザクション。</param>
        public ConstructionPackageCommonTableDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 工事パッケージ共通テーブルにデータをインサートします。
        /// </summary>
        /// <param name="entities">エンティティリスト。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>1を返します。</returns>
        public Task<int> Insert(IList<ConstructionPackageCommonTableDBEntity> entities, CancellationToken cancellationToken)
        {
            // The INSERT has no column list, so these four values bind by position to code,
            // number, title and display order, in the table's column order.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageCommonTables");
            sql.Append(" VALUES(");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableNumber,");
            sql.Append(" @CommonTableTitle,");
            sql.Append(" @DisplayOrder)");

            // Dapper executes the statement once per entity and sums the affected rows, so three
            // headers give 3. The cancellation token is handed to the commands.
            return this.Connection.ExecuteAsync(sql.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
