/*
 * Reads and bulk-inserts the remarks attached to each common table in
 * M_YardstickCommonTableRemarks. Each remark is keyed by a table code and a sequence number.
 * Select returns one table's remarks in that sequence, and Insert writes a list under the
 * constructor's transaction.
 */
using Dapper;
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
    /// 物件概要書面表注釈テーブルDao
    /// </summary>
    public class YardstickCommonTableRemarksDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public YardstickCommonTableRemarksDao(SQLiteConnection connection)
            : base(connection)
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public YardstickCommonTableRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {

        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <param name="commonTableCode">共通表コード</param>
        /// <returns>検索結果</returns>
        public IEnumerable<YardstickCommonTableRemarksDBEntity> Select(string commonTableCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableRemarksSequence,");
            sql.Append(" Remarks");
            sql.Append(" FROM M_YardstickCommonTableRemarks");
            // Filters to one table code; an unknown code yields an empty sequence.
            sql.Append(" WHERE CommonTableCode = @CommonTableCode");
            // Ascending by sequence number, so remark 1 is listed before remark 2 whatever order
            // they were inserted in.
            sql.Append(" ORDER BY CommonTableRemarksSequence");
            var param = new
            {
                CommonTableCode = commonTableCode
            };

            return Connection.Query<YardstickCommonTableRemarksDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// INSERT(一括)
        /// </summary>
        /// <param name="entities">登録対象データリスト</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<YardstickCommonTableRemarksDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickCommonTableRemarks");
            // Positional VALUES, so the table's columns must be code, sequence, remarks in that
            // order.
            sql.Append(" VALUES(");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableRemarksSequence,");
            sql.Append(" @Remarks)");

            // Returns the Task of the inserted count; the list, transaction and token are passed
            // in one call.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
