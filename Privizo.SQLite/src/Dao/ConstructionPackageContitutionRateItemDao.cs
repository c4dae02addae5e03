/*
 * Reads and bulk-inserts composition-rate items, the per-item rows under one construction package
 * and one composition sequence. SelectConstructionSequenceCounts lists which sequences a package
 * has, and SelectList fetches the items of one sequence in display order, so a caller can walk a
 * package sequence by sequence. Each item holds a rate, a reference type, formula texts for the
 * standard and estimate areas, and an adjustment numerator and denominator. This class only moves
 * those strings and numbers and never evaluates them. Insert writes a prepared list within the
 * constructor's transaction.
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
    /// 工事パッケージ構成比項目Dao
    /// </summary>
    public class ConstructionPackageContitutionRateItemDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public ConstructionPackageContitutionRateItemDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public ConstructionPackageContitutionRateItemDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        #endregion

        #region Select

        /// <summary>
        /// 一覧検索します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <param name="constitutionSequence">構成比シーケンス</param>
        /// <returns>DB行一覧</returns>
        public IEnumerable<ConstructionPackageContitutionRateItemDBEntity> SelectList(string constructionPackageCode, long constitutionSequence)
        {
            // Every column is aliased to the same name, so Dapper can match it to the entity
            // property of that name.
            var query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" MCPCRI.ConstructionPackageCode AS ConstructionPackageCode,");
            query.Append(" MCPCRI.ConstitutionSequence AS ConstitutionSequence,");
            query.Append(" MCPCRI.ConstitutionItemKey AS ConstitutionItemKey,");
            query.Append(" MCPCRI.MachineLaborMaterialConstitutionRate AS MachineLaborMaterialConstitutionRate,");
            query.Append(" MCPCRI.ReferenceType AS ReferenceType,");
            query.Append(" MCPCRI.StandardAreaReferenceCodeFormula AS StandardAreaReferenceCodeFormula,");
            query.Append(" MCPCRI.StandardAreaUnitPriceFormula AS StandardAreaUnitPriceFormula,");
            query.Append(" MCPCRI.StandardAreaUnitPriceRoundFormula AS StandardAreaUnitPriceRoundFormula,");
            query.Append(" MCPCRI.EstimateAreaReferenceCodeFormula AS EstimateAreaReferenceCodeFormula,");
            query.Append(" MCPCRI.EstimateAreaUnitPriceFormula AS EstimateAreaUnitPriceFormula,");
            query.Append(" MCPCRI.EstimateAreaUnitPriceRoundFormula AS EstimateAreaUnitPriceRoundFormula,");
            query.Append(" MCPCRI.RepresentativeMachineLaborMaterialStandardName AS RepresentativeMachineLaborMaterialStandardName,");
            query.Append(" MCPCRI.AdjustmentNumerator AS AdjustmentNumerator,");
            query.Append(" MCPCRI.AdjustmentDenominator AS AdjustmentDenominator,");
            query.Append(" MCPCRI.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_ConstructionPackageContitutionRateItems MCPCRI");
            // Both keys are required because an item belongs to one package and one composition
            // sequence. Filtering on the package alone would mix the items of all its sequences.
            query.Append(" WHERE MCPCRI.ConstructionPackageCode = @ConstructionPackageCode");
            query.Append(" AND MCPCRI.ConstitutionSequence = @ConstitutionSequence");
            // Sorting by DisplayOrder gives the display order. Rows that tie on DisplayOrder come
            // back in no fixed order.
            query.Append(" ORDER BY MCPCRI.DisplayOrder");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
                ConstitutionSequence = constitutionSequence,
            };

            // The result is materialised into a list, so the caller can enumerate it more than
            // once without re-running the query.
            return this.Connection.Query<ConstructionPackageContitutionRateItemDBEntity>(query.ToString(), param).ToList();
        }

        /// <summary>
        /// 構成比シーケンスの一覧を検索します
        /// </summary>
        /// <param name="constructionPackageCode">工事パッケージコード</param>
        /// <returns>構成比シーケンスの一覧</returns>
        public IEnumerable<long> SelectConstructionSequenceCounts(string constructionPackageCode)
        {
            // Returns each distinct ConstitutionSequence of the package once, not a count. For
            // example, items in sequences 1, 1 and 2 give {1, 2}.
            StringBuilder query = new StringBuilder();

            query.Append("SELECT");
            query.Append(" MCPCRI.ConstitutionSequence AS ConstitutionSequence");
            query.Append(" FROM M_ConstructionPackageContitutionRateItems MCPCRI");
            query.Append(" WHERE MCPCRI.ConstructionPackageCode = @ConstructionPackageCode");
            // There is no ORDER BY, so the sequences come back in whatever order SQLite's grouping
            // yields. Callers that need a fixed order must sort.
            query.Append(" GROUP BY ConstitutionSequence");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
            };

            // Query<long> reads the single selected column as a long. An unknown package code
            // yields an empty array.
            return this.Connection.Query<long>(query.ToString(), param).ToArray();
        }
        #endregion

        #region Insert

        /// <summary>
        /// 一覧を登録します
        /// </summary>
        /// <param name="entities">一覧</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>影響を受けた行</returns>
        public Task<int> Insert(IList<ConstructionPackageContitutionRateItemDBEntity> entities, CancellationToken cancellationToken)
        {
            // The VALUES clause has no column list, so the fifteen parameters must follow the
            // table's column order exactly.
            string query = @"
                INSERT INTO M_ConstructionPackageContitutionRateItems
                VALUES(
                    @ConstructionPackageCode,
                    @ConstitutionSequence,
                    @ConstitutionItemKey,
                    @MachineLaborMaterialConstitutionRate,
                    @ReferenceType,
                    @StandardAreaReferenceCodeFormula,
                    @StandardAreaUnitPriceFormula,
                    @StandardAreaUnitPriceRoundFormula,
                    @EstimateAreaReferenceCodeFormula,
                    @EstimateAreaUnitPriceFormula,
                    @EstimateAreaUnitPriceRoundFormula,
                    @RepresentativeMachineLaborMaterialStandardName,
                    @AdjustmentNumerator,
                    @AdjustmentDenominator,
                    @DisplayOrder
                )
                ";

            // Executes once per entity, and the task yields the summed count. For example, 15
            // entities give 15, and an empty list gives 0.
            return this.Connection.ExecuteAsync(query, entities, this.Transaction, cancellationToken);
        }

        #endregion

    }
}
