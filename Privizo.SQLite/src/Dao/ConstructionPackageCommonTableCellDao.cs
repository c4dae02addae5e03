/*
 * Reads all cells of the construction package common tables and bulk-inserts new ones. Each cell
 * row holds a table code, a cell, a cell type and a value. Select reads the whole table with no
 * filter, and Insert writes a list under the transaction given to the two-argument constructor.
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
    /// 工事パッケージ共通テーブルセルテーブルデータアクセスクラス。
    /// </summary>
    public class ConstructionPackageCommonTableCellDao : BaseDao
    {
        /// <summary>
        /// <see cref="ConstructionPackageCommonTableCellDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        public ConstructionPackageCommonTableCellDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// <see cref="ConstructionPackageCommonTableCellDao"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">SQLiteコネクション。</param>
        /// <param name="transaction">SQLiteトランザクション。</param>
        public ConstructionPackageCommonTableCellDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        /// <summary>
        /// 工程パッケージ書き出し対象共通テーブルのセル情報テーブルからデータリストを抽出します。
        /// </summary>
        /// <returns>エンティティリスト。</returns>
        public IEnumerable<ConstructionPackageCommonTableCellDBEntity> Select()
        {
            // No WHERE or ORDER BY is used, so every cell of every common table comes back in no
            // guaranteed order. Callers that need cells grouped by CommonTableCode must group them
            // themselves.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableCell,");
            sql.Append(" CommonTableCellType,");
            sql.Append(" CommonTableCellValue");
            sql.Append(" FROM M_ConstructionPackageCommonTableCells");

            return this.Connection.Query<ConstructionPackageCommonTableCellDBEntity>(sql.ToString());
        }

        /// <summary>
        /// 工事パッケージ共通テーブルセルテーブルにデータをインサートします。
        /// </summary>
        /// <param name="entities">エンティティリスト。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>1を返します。</returns>
        public Task<int> Insert(IList<ConstructionPackageCommonTableCellDBEntity> entities, CancellationToken cancellationToken)
        {
            // The four values bind by position and must match the table's column order: table
            // code, cell, cell type, cell value.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageCommonTableCells");
            sql.Append(" VALUES(");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableCell,");
            sql.Append(" @CommonTableCellType,");
            sql.Append(" @CommonTableCellValue)");

            // One command runs per entity, and the result is the summed affected rows, or 0 for an
            // empty list.
            return this.Connection.ExecuteAsync(sql.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
