/*
 * Reads all rows of M_Reports and bulk-inserts new ones. SelectAll returns every report with no
 * filter or sort. Insert binds one ReportDBEntity per row and hands the list, the BaseDao
 * transaction and a cancellation token to DaoExtension.ExecuteAsync.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 内訳書のデータアクセスクラスです。
    /// </summary>
    public class ReportDao : BaseDao
    {
        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        public ReportDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データアクセスクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">接続</param>
        /// <param name="transaction">トランザクション</param>
        public ReportDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 内訳書を取得します。
        /// </summary>
        /// <returns>内訳書一覧</returns>
        public IEnumerable<ReportDBEntity> SelectAll()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MRPT.ReportCode AS ReportCode,");
            query.Append(" MRPT.ReportName AS ReportName,");
            query.Append(" MRPT.DisplayOrder AS DisplayOrder");
            // No ORDER BY, so callers sort on DisplayOrder when order matters.
            query.Append(" FROM M_Reports MRPT");

            return Connection.Query<ReportDBEntity>(query.ToString(), null);
        }

        /// <summary>
        /// 予定価格表の内訳書情報を登録します。
        /// </summary>
        /// <param name="entities">内訳書情報</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<ReportDBEntity> entities, CancellationToken cancellationToken)
        {
            var query = new StringBuilder();
            query.Append("INSERT INTO M_Reports");
            // Without a column list the values fill code, name and display order by position.
            query.Append(" VALUES(");
            query.Append(" @ReportCode,");
            query.Append(" @ReportName,");
            query.Append(" @DisplayOrder)");

            // The unawaited task carries the outcome, so errors and cancellation surface to the
            // awaiting caller.
            return DaoExtension.ExecuteAsync(Connection, query.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
