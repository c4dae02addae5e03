/*
 * Reads all cells of the common tables from M_YardstickCommonTableCells and inserts them in bulk.
 * Each row carries a table code, a cell, a cell type and a cell value. Select returns every row of
 * every table, and Insert writes a caller-supplied list under the constructor's transaction.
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
    /// 物件概要書面表セルテーブルDao
    /// </summary>
    public class YardstickCommonTableCellDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        public YardstickCommonTableCellDao(SQLiteConnection connection)
            : base(connection)
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続情報</param>
        /// <param name="transaction">トランザクション情報</param>
        public YardstickCommonTableCellDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {

        }

        /// <summary>
        /// SELECT
        /// </summary>
        /// <returns>検索結果</returns>
        public IEnumerable<YardstickCommonTableCellDBEntity> Select()
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableCell,");
            sql.Append(" CommonTableCellType,");
            sql.Append(" CommonTableCellValue");
            // No WHERE or ORDER BY, so every table's cells come back in whatever order the
            // database yields; a caller needing one table or a set order must filter and sort
            // itself.
            sql.Append(" FROM M_YardstickCommonTableCells");

            return Connection.Query<YardstickCommonTableCellDBEntity>(sql.ToString());
        }

        /// <summary>
        /// INSERT(一括)
        /// </summary>
        /// <param name="entities">登録対象データリスト</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <returns>登録件数</returns>
        public Task<int> Insert(IList<YardstickCommonTableCellDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickCommonTableCells");
            sql.Append(" VALUES(");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableCell,");
            sql.Append(" @CommonTableCellType,");
            // Positional VALUES, so the table's column order must match code, cell, type, value.
            sql.Append(" @CommonTableCellValue)");

            // The whole list is handed over as the parameter object, each row's @ names filled
            // from its like-named properties, together with the transaction and the cancellation
            // token; the result is the Task of the count.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
