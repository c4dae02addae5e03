/*
 * Reads and bulk-inserts composition-rate table headers: one row per construction package and
 * composition sequence, holding a standard unit price, an adjustment numerator and denominator,
 * remarks and a display order. Select expects the key pair to match at most one row and returns
 * null for any other outcome, so callers detect a missing header with a null check. The items
 * under the same package and sequence are stored in M_ConstructionPackageContitutionRateItems.
 * Insert writes a prepared list within the constructor's transaction.
 */
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 工事パッケージ構成比テーブルDao
    /// </summary>
    public class ConstructionPackageContitutionRateTableDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageContitutionRateTableDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageContitutionRateTableDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Select

        /// <summary>
        /// 検索します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <param name="constitutionSequence">構成比シーケンス</param>
        /// <returns>DB行</returns>
        public ConstructionPackageContitutionRateTableDBEntity Select(string constructionPackageCode, long constitutionSequence)
        {
            StringBuilder query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" MCPCRT.ConstructionPackageCode AS ConstructionPackageCode,");
            query.Append(" MCPCRT.ConstitutionSequence AS ConstitutionSequence,");
            query.Append(" MCPCRT.StandardUnitPrice AS StandardUnitPrice,");
            query.Append(" MCPCRT.AdjustmentNumerator AS AdjustmentNumerator,");
            query.Append(" MCPCRT.AdjustmentDenominator AS AdjustmentDenominator,");
            query.Append(" MCPCRT.Remarks AS Remarks,");
            query.Append(" MCPCRT.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_ConstructionPackageContitutionRateTables MCPCRT");
            query.Append(" WHERE MCPCRT.ConstructionPackageCode = @ConstructionPackageCode");
            // Filtering on both the package code and the sequence narrows the result to the header
            // of one sequence.
            query.Append(" AND MCPCRT.ConstitutionSequence = @ConstitutionSequence");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
                ConstitutionSequence = constitutionSequence,
            };

            // The rows are read into a list so their number can be checked before one is chosen.
            var values = this.Connection.Query<ConstructionPackageContitutionRateTableDBEntity>(query.ToString(), param).ToList();

            // Zero rows and two or more rows both give null, so a caller cannot tell a missing
            // header from a duplicated one. Exactly one row returns that row.
            if (values.Count() != 1) return null;

            return values[0];
        }

        #endregion

        #region Insert

        /// <summary>
        /// 一覧を登録します
        /// </summary>
        /// <param name="entities">一覧</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageContitutionRateTableDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder query = new StringBuilder();

            query.Append("INSERT INTO M_ConstructionPackageContitutionRateTables");
            // VALUES names no columns, so the seven parameters bind in the table's column order.
            query.Append(" VALUES(");
            query.Append(" @ConstructionPackageCode,");
            query.Append(" @ConstitutionSequence,");
            query.Append(" @StandardUnitPrice,");
            query.Append(" @AdjustmentNumerator,");
            query.Append(" @AdjustmentDenominator,");
            query.Append(" @Remarks,");
            query.Append(" @DisplayOrder)");

            // Runs once per entity, and the task's result is the summed count: 0 for an empty
            // list.
            return this.Connection.ExecuteAsync(query.ToString(), entities, this.Transaction, cancellationToken);
        }

        #endregion

    }
}
