/*
 * Reads and bulk-inserts correction conditions for construction packages. Each row is numbered by
 * CorrectionConditionSequence and names a target composition sequence. It also holds formula texts
 * for the target basic unit-price code, the correction code and the correction value, which this
 * class stores as they are and never evaluates. Select returns every condition of one package, and
 * Insert writes a prepared list within the constructor's transaction.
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
    /// 工事パッケージ補正要件Dao
    /// </summary>
    public class ConstructionPackageCorrectionConditionDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageCorrectionConditionDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageCorrectionConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Select
        /// <summary>
        /// 一覧検索します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>DB行一覧</returns>
        public IEnumerable<ConstructionPackageCorrectionConditionDBEntity> Select(string constructionPackageCode)
        {
            StringBuilder query = new StringBuilder();

            // The columns have no aliases; Dapper maps them because their names already equal the
            // entity's property names.
            query.Append("SELECT");
            query.Append(" ConstructionPackageCode,");
            query.Append(" CorrectionConditionSequence,");
            query.Append(" CorrectionTargetConstitutionSequence,");
            query.Append(" CorrectionTargetBasicUnitPriceCodeFormula,");
            query.Append(" CorrectionCodeFormula,");
            query.Append(" CorrectionValueFormula");
            query.Append(" FROM M_ConstructionPackageCorrectionConditions");
            // There is no ORDER BY, so conditions come back in whatever order SQLite yields, not
            // by CorrectionConditionSequence. Callers that need sequence order must sort.
            query.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
            };

            // An unknown package code yields an empty sequence rather than null.
            return this.Connection.Query<ConstructionPackageCorrectionConditionDBEntity>(query.ToString(), param);
        }
        #endregion

        #region Insert

        /// <summary>
        /// 一覧を登録します
        /// </summary>
        /// <param name="entities">一覧</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageCorrectionConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackageCorrectionConditions");
            // VALUES is positional, so the six parameters must follow the table's column order.
            query.Append(" VALUES(");
            query.Append(" @ConstructionPackageCode,");
            query.Append(" @CorrectionConditionSequence,");
            query.Append(" @CorrectionTargetConstitutionSequence,");
            query.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
            query.Append(" @CorrectionCodeFormula,");
            query.Append(" @CorrectionValueFormula)");

            // Runs once per entity and yields the summed count of inserted rows. An empty list
            // inserts nothing and yields 0.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }

        #endregion

    }
}
