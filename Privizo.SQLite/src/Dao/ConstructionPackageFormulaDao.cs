/*
 * Reads and bulk-inserts the formula list: rows keyed by formula type and sequence, each carrying
 * formula text, a round-inherited type and a rounding formula. SelectAll returns the whole table
 * sorted by type and then by sequence, so all formulas of one type come together in sequence
 * order. Insert writes a prepared list within the constructor's transaction.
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
    /// 工事パッケージ数式Dao
    /// </summary>
    public class ConstructionPackageFormulaDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageFormulaDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageFormulaDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Select

        /// <summary>
        /// データベースの全値を取得します
        /// </summary>
        /// <returns>データベースの値</returns>
        public IEnumerable<ConstructionPackageFormulaDBEntity> SelectAll()
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" FormulaType,");
            query.Append(" FormulaSequence,");
            query.Append(" Formula,");
            query.Append(" RoundInheritedType,");
            query.Append(" RoundFormula");
            query.Append(" FROM M_ConstructionPackageFormulas");
            // For example, rows (2,1), (1,2) and (1,1) come back as (1,1), (1,2), (2,1), so a
            // caller can group by FormulaType in a single scan.
            query.Append(" ORDER BY FormulaType, FormulaSequence");

            // No parameters are sent, and the whole table is read. An empty table gives an empty
            // sequence.
            return this.Connection.Query<ConstructionPackageFormulaDBEntity>(query.ToString());
        }

        #endregion

        #region Insert

        /// <summary>
        /// 指定のデータを登録します
        /// </summary>
        /// <param name="entities">一括データ</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageFormulaDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackageFormulas");
            // VALUES gives no column names, so the five parameters must be in the table's column
            // order.
            query.Append(" VALUES(");
            query.Append(" @FormulaType,");
            query.Append(" @FormulaSequence,");
            query.Append(" @Formula,");
            query.Append(" @RoundInheritedType,");
            query.Append(" @RoundFormula)");

            // Runs once per entity, and the task yields the total rows inserted: 0 for an empty
            // list.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }

        #endregion

    }
}
