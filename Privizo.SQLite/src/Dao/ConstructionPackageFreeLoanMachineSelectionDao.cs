/*
 * Reads and bulk-inserts loan-machine selection rows for a construction package. Each row ties a
 * composition sequence and item key to an expense-kind aggregate code and a selection formula
 * stored as text. Select returns all rows of one package across every sequence. Insert writes a
 * prepared list within the constructor's transaction.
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
    /// 工事パッケージ無料損料機械選定Dao
    /// </summary>
    public class ConstructionPackageFreeLoanMachineSelectionDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageFreeLoanMachineSelectionDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageFreeLoanMachineSelectionDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Select

        /// <summary>
        /// データベースの全値を取得します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>データベースの値</returns>
        public IEnumerable<ConstructionPackageFreeLoanMachineSelectionDBEntity> Select(string constructionPackageCode)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" MCPFLMS.ConstructionPackageCode,");
            query.Append(" MCPFLMS.ConstitutionSequence,");
            query.Append(" MCPFLMS.ConstitutionItemKey,");
            query.Append(" MCPFLMS.ExpenseKindAggregateCode,");
            query.Append(" MCPFLMS.SelectionFormula");
            query.Append(" FROM M_ConstructionPackageFreeLoanMachineSelections MCPFLMS");
            // Only the package code filters, so rows for every composition sequence and item key
            // of the package come back together, in no fixed order. Callers match them to items by
            // ConstitutionSequence and ConstitutionItemKey.
            query.Append(" WHERE MCPFLMS.ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
            };

            // An unknown package code gives an empty sequence rather than null.
            return this.Connection.Query<ConstructionPackageFreeLoanMachineSelectionDBEntity>(query.ToString(), param);
        }

        #endregion

        #region Insert

        /// <summary>
        /// 指定のデータを登録します
        /// </summary>
        /// <param name="entities">一括データ</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageFreeLoanMachineSelectionDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackageFreeLoanMachineSelections");
            // VALUES names no columns, so the five parameters bind in the table's column order.
            query.Append(" VALUES(");
            query.Append(" @ConstructionPackageCode,");
            query.Append(" @ConstitutionSequence,");
            query.Append(" @ConstitutionItemKey,");
            query.Append(" @ExpenseKindAggregateCode,");
            query.Append(" @SelectionFormula)");

            // Runs once per entity, and the task yields the summed count of inserted rows: 0 for
            // an empty list.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }

        #endregion

    }
}
