/*
 * Reads and bulk-inserts formula types, each with a display formula, a type name, remarks and a
 * display order. Select returns the whole table with no filter or sort. Insert writes a prepared
 * list within the constructor's transaction.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 工事パッケージ数式種別Dao
    /// </summary>
    public class ConstructionPackageFormulaTypeDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageFormulaTypeDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageFormulaTypeDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Select

        /// <summary>
        /// データベースの全値を取得します
        /// </summary>
        /// <returns>データベースの値</returns>
        public IEnumerable<ConstructionPackageFormulaTypeDBEntity> Select()
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" FormulaType,");
            query.Append(" DisplayFormula,");
            query.Append(" FormulaTypeName,");
            query.Append(" Remarks,");
            query.Append(" DisplayOrder");
            // There is no ORDER BY, so rows are not sorted by DisplayOrder. Callers that show them
            // in display order must sort.
            query.Append(" FROM M_ConstructionPackageFormulaTypes");

            // Dapper maps by column name, so the order of the columns in this SELECT does not
            // matter.
            return this.Connection.Query<ConstructionPackageFormulaTypeDBEntity>(query.ToString());
        }

        #endregion

        #region Insert

        /// <summary>
        /// 指定のデータを登録します
        /// </summary>
        /// <param name="entities">一括データ</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageFormulaTypeDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackageFormulaTypes");
            // Here @FormulaTypeName comes before @DisplayFormula, the reverse of the SELECT.
            // Unlike the read, this positional list must follow the table's own column order, so
            // keep it in step with the table definition rather than with the SELECT.
            query.Append(" VALUES(");
            query.Append(" @FormulaType,");
            query.Append(" @FormulaTypeName,");
            query.Append(" @DisplayFormula,");
            query.Append(" @Remarks,");
            query.Append(" @DisplayOrder)");

            // Runs once per entity and yields the summed count: 0 for an empty list.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }

        #endregion
    }
}
