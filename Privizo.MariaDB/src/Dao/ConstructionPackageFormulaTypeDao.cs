/*
 * Reads and writes rows of M_ConstructionPackageFormulaTypes through Dapper on the MySqlConnection
 * passed to the base class. Both statements are scoped by the same five-part group of year, month,
 * revision, orderer category code and standard category code. Select returns every row of one
 * group sorted by DisplayOrder. InsertOnDuplicateKeyUpdate appends a row at the end of that order,
 * or rewrites the descriptive and audit columns when the row's key already exists. Every caller
 * value travels as a named parameter, so the SQL text holds no caller data.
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
    /// 施工パッケージ計算式区分クラス
    /// </summary>
    public class ConstructionPackageFormulaTypeDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySQLデータベース接続オブジェクト</param>
        public ConstructionPackageFormulaTypeDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 対象データ取得
        /// </summary>
        /// <param name="constructionPackageYear">施工パッケージ適用年</param>
        /// <param name="constructionPackageMonth">施工パッケージ適用月</param>
        /// <param name="constructionPackageRevision">施工パッケージ改訂版</param>
        /// <param name="constructionPackageOrdererCategoryCode">施工パッケージ発注者区分SEQ</param>
        /// <param name="constructionPackageStandardCategoryCode">施工パッケージ基準区分コード</param>
        /// <returns>対象データ</returns>
        public List<ConstructionPackageFormulaTypeDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            // The statement is built from fragments that each start with a space, so neighbouring
            // fragments never run together.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            // Each column is aliased to the name of the ConstructionPackageFormulaTypeDBEntity
            // property that Dapper fills from it, because Dapper matches columns to properties by
            // name.
            sql.Append(" MCPFT.ConstructionPackageYear AS ConstructionPackageYear,");
            sql.Append(" MCPFT.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sql.Append(" MCPFT.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sql.Append(" MCPFT.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sql.Append(" MCPFT.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sql.Append(" MCPFT.FormulaType AS FormulaType,");
            sql.Append(" MCPFT.FormulaTypeName AS FormulaTypeName,");
            sql.Append(" MCPFT.DisplayFormula AS DisplayFormula,");
            sql.Append(" MCPFT.Remarks AS Remarks,");
            sql.Append(" MCPFT.DisplayOrder AS DisplayOrder,");
            sql.Append(" MCPFT.Enabled AS Enabled,");
            sql.Append(" MCPFT.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MCPFT.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageFormulaTypes MCPFT");
            // All five group parts must match. A null argument turns its condition into a
            // comparison with NULL, which is never true in SQL, so that call returns an empty
            // list.
            sql.Append(" WHERE MCPFT.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPFT.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPFT.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPFT.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPFT.ConstructionPackageYear = @ConstructionPackageYear");
            // DisplayOrder is the column that InsertOnDuplicateKeyUpdate fills with the next free
            // number, so newly appended rows sort last.
            sql.Append(" ORDER BY DisplayOrder");

            // Dapper binds each property to the @-placeholder with the same name. Renaming one
            // side without the other leaves that placeholder unbound.
            var param = new
            {
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageYear = constructionPackageYear
            };

            // ToList gives the List the signature promises. It is empty, never null, when no row
            // matches.
            var result = Connection.Query<ConstructionPackageFormulaTypeDBEntity>(sql.ToString(), param);
            return result.ToList();
        }

        /// <summary>
        /// データ挿入（キー重複時は更新）
        /// </summary>
        /// <param name="entity">対象データ</param>
        /// <returns>挿入データ件数</returns>
        public int InsertOnDuplicateKeyUpdate(ConstructionPackageFormulaTypeDBEntity entity)
        {
            var sql = new StringBuilder();

            // No column list is given, so the thirteen values below must follow the table's column
            // order exactly. Adding or reordering a table column breaks this statement.
            sql.Append("INSERT INTO M_ConstructionPackageFormulaTypes");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @FormulaType,");
            sql.Append(" @FormulaTypeName,");
            sql.Append(" @DisplayFormula,");
            sql.Append(" @Remarks,");
            // DisplayOrder is computed in SQL rather than taken from the entity. It is one more
            // than the largest DisplayOrder in the same five-part group. For an empty group MAX
            // gives NULL, NULL + 1 stays NULL, and COALESCE falls back to 1. Example: stored
            // orders 1, 2 and 5 give 6.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MCPFT.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_ConstructionPackageFormulaTypes MCPFT");
            sql.Append(" WHERE MCPFT.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPFT.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPFT.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPFT.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPFT.ConstructionPackageYear = @ConstructionPackageYear),");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // On a key clash only these six columns are overwritten. The key columns and
            // DisplayOrder keep their stored values, so an existing row keeps its place in the
            // sort order.
            sql.Append(" ON DUPLICATE KEY UPDATE");
            sql.Append(" FormulaTypeName = @FormulaTypeName,");
            sql.Append(" DisplayFormula = @DisplayFormula,");
            sql.Append(" Remarks = @Remarks,");
            sql.Append(" Enabled = @Enabled,");
            sql.Append(" UpdateUserCode = @UpdateUserCode,");
            sql.Append(" UpdateTimestamp = @UpdateTimestamp");

            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                FormulaType = entity.FormulaType,
                FormulaTypeName = entity.FormulaTypeName,
                DisplayFormula = entity.DisplayFormula,
                Remarks = entity.Remarks,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count that the server reports for the statement.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
