/*
 * Reads, adds and removes the tree rows in M_StackAreaHierarchies for one stack area year, month,
 * revision and category code. Each row links a Node to its ParentNode, names a StackAreaCode and
 * carries a DisplayOrder. These values are stored and read back as given, with no tree checks in
 * this class. Select and Delete share the same four keys, so Delete removes the whole set of rows
 * that Select returns. SQL text comes from a StringBuilder, and values reach Dapper as named
 * parameters.
 */
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 【積算エリア階層マスタ】
    /// </summary>
    public class StackAreaHierarchyDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public StackAreaHierarchyDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="stackAreaYear">積算エリア年度</param>
        /// <param name="stackAreaMonth">積算エリア月</param>
        /// <param name="stackAreaRevision">積算エリア連番</param>
        /// <param name="stackAreaOrdererCategoryCode">積算エリア得意先分類部門コード</param>
        /// <returns>データベース結果セット</returns>
        public IEnumerable<StackAreaHierarchyDBEntity> Select(
            string stackAreaYear,
            string stackAreaMonth,
            short stackAreaRevision,
            string stackAreaOrdererCategoryCode)
        {
            // The selected names must match properties on StackAreaHierarchyDBEntity, because
            // Dapper maps columns to properties by name and leaves unmatched ones at their
            // defaults.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" StackAreaYear,");
            builder.Append(" StackAreaMonth,");
            builder.Append(" StackAreaRevision,");
            builder.Append(" StackAreaOrdererCategoryCode,");
            builder.Append(" Node,");
            builder.Append(" ParentNode,");
            builder.Append(" StackAreaCode,");
            builder.Append(" DisplayOrder,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp");
            builder.Append(" FROM M_StackAreaHierarchies");
            // The query has no ORDER BY, so rows come back in server order; sorting by
            // DisplayOrder or placing parents before children is left to whatever reads the
            // result.
            builder.Append(" WHERE StackAreaYear = @StackAreaYear");
            builder.Append(" AND StackAreaMonth = @StackAreaMonth");
            builder.Append(" AND StackAreaRevision = @StackAreaRevision");
            builder.Append(" AND StackAreaOrdererCategoryCode = @StackAreaOrdererCategoryCode");

            // buffered: true reads all rows before returning, so the sequence is complete and can
            // be enumerated again without another query; no match gives an empty sequence.
            return Connection.Query<StackAreaHierarchyDBEntity>(builder.ToString(), new
            {
                // ここから条件値
                StackAreaYear = stackAreaYear,
                StackAreaMonth = stackAreaMonth,
                StackAreaRevision = stackAreaRevision,
                StackAreaOrdererCategoryCode = stackAreaOrdererCategoryCode
            }, buffered: true); // SQLを実行しバインドしたいオブジェクト名を設定
        }

        /// <summary>
        /// 新規登録
        /// </summary>
        /// <param name="entity">登録対象データ</param>
        /// <returns>影響を受けた行の数</returns>
        public int Insert(StackAreaHierarchyDBEntity entity)
        {
            var builder = new StringBuilder();
            // With no column list, the eleven placeholders map to the table's columns by position,
            // so Node, ParentNode, StackAreaCode and DisplayOrder must stay in the table's column
            // order.
            builder.Append("INSERT INTO M_StackAreaHierarchies");
            builder.Append(" VALUES(");
            builder.Append(" @StackAreaYear,");
            builder.Append(" @StackAreaMonth,");
            builder.Append(" @StackAreaRevision,");
            builder.Append(" @StackAreaOrdererCategoryCode,");
            builder.Append(" @Node,");
            builder.Append(" @ParentNode,");
            builder.Append(" @StackAreaCode,");
            builder.Append(" @DisplayOrder,");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            // Each projected member binds to the placeholder of the same name; nothing here checks
            // that ParentNode refers to an existing Node, and a successful insert returns 1.
            return Connection.Execute(builder.ToString(), new
            {
                // ここから更新値
               entity.StackAreaYear,
               entity.StackAreaMonth,
               entity.StackAreaRevision,
               entity.StackAreaOrdererCategoryCode,
               entity.Node,
               entity.ParentNode,
               entity.StackAreaCode,
               entity.DisplayOrder,
               entity.Enabled,
               entity.UpdateUserCode,
               entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="stackAreaYear">積算エリア年度</param>
        /// <param name="stackAreaMonth">積算エリア月</param>
        /// <param name="stackAreaRevision">積算エリア連番</param>
        /// <param name="stackAreaOrdererCategoryCode">積算エリア得意先分類部門コード</param>
        /// <returns>影響を受けた行の数</returns>
        public int Delete(
            string stackAreaYear,
            string stackAreaMonth,
            short stackAreaRevision,
            string stackAreaOrdererCategoryCode)
        {
            var builder = new StringBuilder();
            // Removes every node of the category's tree in that revision in one statement, so
            // parents and children go together; for example, a tree with one root and four
            // children returns 5.
            builder.Append("DELETE FROM M_StackAreaHierarchies");
            builder.Append(" WHERE StackAreaYear = @StackAreaYear");
            builder.Append(" AND StackAreaMonth = @StackAreaMonth");
            builder.Append(" AND StackAreaRevision = @StackAreaRevision");
            builder.Append(" AND StackAreaOrdererCategoryCode = @StackAreaOrdererCategoryCode");

            // A call whose keys match no rows changes nothing and returns 0.
            return Connection.Execute(builder.ToString(), new
            {
                // ここから更新値
                StackAreaYear = stackAreaYear,
                StackAreaMonth = stackAreaMonth,
                StackAreaRevision = stackAreaRevision,
                StackAreaOrdererCategoryCode = stackAreaOrdererCategoryCode
            });
        }
    }
}
