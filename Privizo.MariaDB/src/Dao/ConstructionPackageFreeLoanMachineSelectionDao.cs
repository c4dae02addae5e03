/*
 * Manages rows of M_ConstructionPackageFreeLoanMachineSelections through Dapper on the connection
 * held by the base class. Select reads every row of one group, identified by year, month,
 * revision, orderer category code and standard category code, across all packages in it. Insert
 * writes one row built entirely from an entity. Delete removes all rows of a single construction
 * package code inside such a group. Calling Delete and then Insert therefore replaces one
 * package's rows without touching the other packages of the group. All values are bound as named
 * parameters.
 */
namespace Privizo.MariaDB.Dao
{
    #region Uses
    using Bases;
    using Dapper;
    using DBEntities;
    using MySql.Data.MySqlClient;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    #endregion

    /// <summary>
    /// 施工パッケージ損料機械選定テーブルクラス
    /// </summary>
    public class ConstructionPackageFreeLoanMachineSelectionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySQLデータベース接続オブジェクト</param>
        public ConstructionPackageFreeLoanMachineSelectionDao(MySqlConnection connection) : base(connection)
        { }

        /// <summary>
        /// 対象データ取得
        /// </summary>
        /// <param name="constructionPackageYear">施工パッケージ適用年</param>
        /// <param name="constructionPackageMonth">施工パッケージ適用月</param>
        /// <param name="constructionPackageRevision">施工パッケージ改訂版</param>
        /// <param name="constructionPackageOrdererCategoryCode">施工パッケージ発注者区分SEQ</param>
        /// <param name="constructionPackageStandardCategoryCode">施工パッケージ基準区分コード</param>
        /// <returns>対象データ</returns>
        public List<ConstructionPackageFreeLoanMachineSelectionDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            var sql = new StringBuilder();

            // Columns carry no aliases. Dapper maps each one by its own name onto the matching
            // property of ConstructionPackageFreeLoanMachineSelectionDBEntity, so a column renamed
            // in the table stops filling its property.
            sql.Append("SELECT");
            sql.Append(" CPF.ConstructionPackageYear,");
            sql.Append(" CPF.ConstructionPackageMonth,");
            sql.Append(" CPF.ConstructionPackageRevision,");
            sql.Append(" CPF.ConstructionPackageOrdererCategoryCode,");
            sql.Append(" CPF.ConstructionPackageStandardCategoryCode,");
            sql.Append(" CPF.ConstructionPackageCode,");
            sql.Append(" CPF.ConstitutionSequence,");
            sql.Append(" CPF.ConstitutionItemKey,");
            sql.Append(" CPF.ExpenseKindAggregateCode,");
            sql.Append(" CPF.SelectionFormula,");
            sql.Append(" CPF.Enabled,");
            sql.Append(" CPF.UpdateUserCode,");
            sql.Append(" CPF.UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageFreeLoanMachineSelections CPF");
            // Only the five group parts are constrained, not ConstructionPackageCode, so rows of
            // every package in the group come back together.
            sql.Append(" WHERE CPF.ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND CPF.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND CPF.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND CPF.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            // There is no ORDER BY, so callers must not rely on the order of the returned rows.
            sql.Append(" AND CPF.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

            // Property names must equal the @-placeholders above, because Dapper binds by name.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            var result = Connection.Query<ConstructionPackageFreeLoanMachineSelectionDBEntity>(sql.ToString(), param);
            // The result is an empty list, not null, when nothing matches.
            return result.ToList();
        }

        /// <summary>
        /// データ挿入
        /// </summary>
        /// <param name="entity">対象データ</param>
        /// <returns>挿入データ件数</returns>
        public int Insert(ConstructionPackageFreeLoanMachineSelectionDBEntity entity)
        {
            var sql = new StringBuilder();

            // No column list is given, so the thirteen values must line up with the table's column
            // order. Every column takes its value from the entity.
            sql.Append("INSERT INTO M_ConstructionPackageFreeLoanMachineSelections");
            sql.Append(" VALUES(");
            sql.Append(" @ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ConstitutionItemKey,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @SelectionFormula,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Every field is copied from the entity, including Enabled, UpdateUserCode and
            // UpdateTimestamp, so the caller must set those before calling.
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ConstitutionItemKey = entity.ConstitutionItemKey,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                SelectionFormula = entity.SelectionFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // This is a plain INSERT with no ON DUPLICATE KEY clause. A row whose key is already
            // stored is rejected by the server and surfaces here as an exception instead of an
            // update.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 対象データ削除
        /// </summary>
        /// <param name="constructionPackageYear">施工パッケージ適用年</param>
        /// <param name="constructionPackageMonth">施工パッケージ適用月</param>
        /// <param name="constructionPackageRevision">施工パッケージ改訂版</param>
        /// <param name="constructionPackageOrdererCategoryCode">施工パッケージ発注者区分SEQ</param>
        /// <param name="constructionPackageStandardCategoryCode">施工パッケージ基準区分コード</param>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>削除データ件数</returns>
        public int Delete(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode,
            string constructionPackageCode)
        {
            var sql = new StringBuilder();

            // Scoped by the five group parts plus ConstructionPackageCode. It removes every
            // ConstitutionSequence row of that one package and leaves the other packages of the
            // group in place.
            sql.Append("DELETE FROM M_ConstructionPackageFreeLoanMachineSelections");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageCode = @ConstructionPackageCode");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageCode = constructionPackageCode
            };

            // Returns the number of rows removed. A package with no rows yields 0, which is not
            // treated as an error here.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
