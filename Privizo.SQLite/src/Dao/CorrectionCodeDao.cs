/*
 * Reads and bulk-writes the correction code master in M_CorrectionCodes. Each row holds a
 * correction's name, icon file name, type, target, remarks, PDF matching flag, name regex and
 * priority order. Select returns every correction. Insert passes a list to
 * DaoExtension.ExecuteAsync with the DAO's transaction and a cancellation token.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class CorrectionCodeDao : BaseDao
    {
        public CorrectionCodeDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionCodeDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 補正一覧を取得する。
        /// </summary>
        /// <returns>補正項目情報</returns>
        public IEnumerable<CorrectionCodeDBEntity> Select()
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" CorrectionCode,");
            sql.Append(" CorrectionName,");
            sql.Append(" CorrectionIconFileName,");
            sql.Append(" CorrectionType,");
            sql.Append(" CorrectionTarget,");
            sql.Append(" Remarks,");
            sql.Append(" CanNotPDFMatching,");
            sql.Append(" CorrectionNameRegex,");
            sql.Append(" PriorityOrder");
            // There is no filter and no ORDER BY, so all rows come back in storage order;
            // PriorityOrder is only returned, not applied.
            sql.Append(" FROM M_CorrectionCodes");

            // The result is an array, so callers can index it and enumerate it repeatedly.
            return Connection.Query<CorrectionCodeDBEntity>(sql.ToString()).ToArray();
        }

        /// <summary>
        /// リストを登録する
        /// </summary>
        /// <param name="entities">リスト</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<CorrectionCodeDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_CorrectionCodes");
            // Nine values fill the table's columns by position, so this list must follow the
            // table's column order.
            sql.Append(" VALUES(");
            sql.Append(" @CorrectionCode,");
            sql.Append(" @CorrectionName,");
            sql.Append(" @CorrectionIconFileName,");
            sql.Append(" @CorrectionType,");
            sql.Append(" @CorrectionTarget,");
            sql.Append(" @Remarks,");
            sql.Append(" @CanNotPDFMatching,");
            sql.Append(" @CorrectionNameRegex,");
            sql.Append(" @PriorityOrder)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
