/*
 * Reads and bulk-inserts loan-machine valuation rows. For each construction package, composition
 * sequence and item key, a row holds a formula type and sequence, formula text and a rounding
 * formula. Select loads every valuation of one package as a list, and Insert writes a prepared
 * list within the constructor's transaction. FormulaType and FormulaSequence share their names
 * with the keys of M_ConstructionPackageFormulas, but this class joins nothing and reads only its
 * own table.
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
    /// 工事パッケージ無料損料機械評価Dao
    /// </summary>
    public class ConstructionPackageFreeLoanMachineValuationDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageFreeLoanMachineValuationDao(SQLiteConnection connection) :
            base(connection)
        { }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageFreeLoanMachineValuationDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Select

        /// <summary>
        /// 一覧検索します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>DB行一覧</returns>
        public IEnumerable<ConstructionPackageFreeLoanMachineValuationDBEntity> Select(string constructionPackageCode)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT");
            // Each column is aliased to its own name, which is the entity property Dapper fills.
            query.Append(" MCPFLMV.ConstructionPackageCode AS ConstructionPackageCode,");
            query.Append(" MCPFLMV.ConstitutionSequence AS ConstitutionSequence,");
            query.Append(" MCPFLMV.ConstitutionItemKey AS ConstitutionItemKey,");
            query.Append(" MCPFLMV.FormulaType AS FormulaType,");
            query.Append(" MCPFLMV.FormulaSequence AS FormulaSequence,");
            query.Append(" MCPFLMV.Formula AS Formula,");
            query.Append(" MCPFLMV.RoundFormula AS RoundFormula");
            query.Append(" FROM M_ConstructionPackageFreeLoanMachineValuations MCPFLMV");
            // There is no ORDER BY, so valuations for all sequences and items of the package come
            // back in no fixed order. Callers that want them by FormulaSequence must sort.
            query.Append(" WHERE MCPFLMV.ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
            };

            // The list is complete when this returns. An unknown package code gives an empty list.
            return this.Connection.Query<ConstructionPackageFreeLoanMachineValuationDBEntity>(query.ToString(), param).ToList();
        }

        #endregion

        #region Insert

        /// <summary>
        /// 指定のデータを登録します
        /// </summary>
        /// <param name="entities">一括データ</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageFreeLoanMachineValuationDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackageFreeLoanMachineValuations");
            // VALUES has no column list, so the seven parameters must follow the table's column
            // order.
            query.Append(" VALUES ");
            query.Append("(@ConstructionPackageCode,");
            query.Append(" @ConstitutionSequence,");
            query.Append(" @ConstitutionItemKey,");
            query.Append(" @FormulaType,");
            query.Append(" @FormulaSequence,");
            query.Append(" @Formula,");
            query.Append(" @RoundFormula)");

            // Runs once per entity, and the task yields the summed count: 0 for an empty list.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }

        #endregion
    }
}
