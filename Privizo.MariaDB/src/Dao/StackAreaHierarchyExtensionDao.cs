/*
 * Reads the hierarchy rows of one stack-area version and orderer category, joined to their
 * stack-area master rows so that each node carries its code, name and type. The single Select
 * builds the SQL text and binds the four key values as named parameters through an anonymous
 * object. Dapper then maps each result column to the entity property of the same name, which is
 * why every column carries an AS alias.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 工種体系抽出情報テーブルのDaoクラスです
    /// </summary>
    public class StackAreaHierarchyExtensionDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlの接続情報</param>
        public StackAreaHierarchyExtensionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 工種体系抽出情報を取得します
        /// </summary>
        /// <param name="stackAreaYear">工事分野年</param>
        /// <param name="stackAreaMonth">工事分野月</param>
        /// <param name="stackAreaRevision">工事分野年リビジョン</param>
        /// <param name="stackAreaOrdererCategoryCode">工事分野発注区分コード</param>
        /// <returns>工種体系抽出情報リスト</returns>
        public IEnumerable<StackAreaHierarchyExtensionDBEntity> Select(string stackAreaYear, string stackAreaMonth,
            short stackAreaRevision,string stackAreaOrdererCategoryCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MSAH.StackAreaYear AS StackAreaYear,");
            query.Append(" MSAH.StackAreaMonth AS StackAreaMonth,");
            query.Append(" MSAH.StackAreaRevision AS StackAreaRevision,");
            query.Append(" MSAH.StackAreaOrdererCategoryCode AS StackAreaOrdererCategoryCode,");
            query.Append(" MSAH.Node AS Node,");
            query.Append(" MSAH.ParentNode AS ParentNode,");
            query.Append(" MSA.StackAreaCode AS StackAreaCode,");
            query.Append(" MSA.StackAreaName AS StackAreaName,");
            query.Append(" MSA.StackAreaType AS StackAreaType,");
            query.Append(" MSAH.DisplayOrder AS DisplayOrder,");
            query.Append(" MSAH.Enabled AS Enabled,");
            query.Append(" MSAH.UpdateUserCode AS UpdateUserCode,");
            query.Append(" MSAH.UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM M_StackAreaHierarchies MSAH");
            // The INNER JOIN drops any hierarchy row whose five key columns find no match in
            // M_StackAreas, so nodes with no master entry never appear in the result.
            query.Append(" INNER JOIN M_StackAreas MSA");
            query.Append(" ON MSA.StackAreaYear = MSAH.StackAreaYear");
            query.Append(" AND MSA.StackAreaMonth = MSAH.StackAreaMonth");
            query.Append(" AND MSA.StackAreaRevision = MSAH.StackAreaRevision");
            query.Append(" AND MSA.StackAreaOrdererCategoryCode = MSAH.StackAreaOrdererCategoryCode");
            query.Append(" AND MSA.StackAreaCode = MSAH.StackAreaCode");
            query.Append(" WHERE MSAH.StackAreaYear = @StackAreaYear");
            query.Append(" AND MSAH.StackAreaMonth = @StackAreaMonth");
            query.Append(" AND MSAH.StackAreaRevision = @StackAreaRevision");
            query.Append(" AND MSAH.StackAreaOrdererCategoryCode = @StackAreaOrdererCategoryCode");
            // Property names must match the @ placeholders exactly, because Dapper binds by name;
            // a renamed property would leave its placeholder unbound.
            var param = new {
                StackAreaYear = stackAreaYear,
                StackAreaMonth = stackAreaMonth,
                StackAreaRevision = stackAreaRevision,
                StackAreaOrdererCategoryCode = stackAreaOrdererCategoryCode
            };

            // No ORDER BY is applied, so callers that need display or parent-child order must sort
            // by DisplayOrder, ParentNode or Node themselves. A key with no rows yields an empty
            // sequence rather than null.
            return Connection.Query<StackAreaHierarchyExtensionDBEntity>(query.ToString(), param);
        }
    }
}
