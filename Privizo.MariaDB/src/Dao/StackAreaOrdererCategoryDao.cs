/*
 * Reads, inserts and deletes the orderer categories that belong to one stack-area version,
 * identified by year, month and revision. Each method assembles its SQL in a StringBuilder and
 * passes values as named parameters through an anonymous object. Dapper maps rows to entities or
 * returns affected-row counts. Select and Delete share the same three-part version key, so a
 * caller can clear a version's categories and then re-insert them one by one through Insert.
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
    /// 工種発注区分テーブルのDaoクラスです
    /// </summary>
    public class StackAreaOrdererCategoryDao : BaseDao
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlの接続情報</param>
        public StackAreaOrdererCategoryDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 工種発注区分テーブルを取得します
        /// </summary>
        /// <param name="stackAreaYear">対象年</param>
        /// <param name="stackAreaMonth">対象月</param>
        /// <param name="stackAreaRevision">対象年リビジョン</param>
        /// <returns>工種発注区分情報</returns>
        public IEnumerable<StackAreaOrdererCategoryDBEntity> Select(string stackAreaYear, string stackAreaMonth, short stackAreaRevision)
        {
            // This filters on the version only, so every orderer category of that version comes
            // back, enabled or not. With no ORDER BY, DisplayOrder is the column to sort on.
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" StackAreaYear,");
            query.Append(" StackAreaMonth,");
            query.Append(" StackAreaRevision,");
            query.Append(" StackAreaOrdererCategoryCode,");
            query.Append(" StackAreaOrdererCategoryName,");
            query.Append(" DisplayOrder,");
            query.Append(" Enabled,");
            query.Append(" UpdateUserCode,");
            query.Append(" UpdateTimestamp");
            query.Append(" FROM M_StackAreaOrdererCategories");
            query.Append(" WHERE StackAreaYear = @StackAreaYear");
            query.Append(" AND StackAreaMonth = @StackAreaMonth");
            query.Append(" AND StackAreaRevision = @StackAreaRevision");
            var param = new
            {
                StackAreaYear = stackAreaYear,
                StackAreaMonth = stackAreaMonth,
                StackAreaRevision = stackAreaRevision,
            };

            return Connection.Query<StackAreaOrdererCategoryDBEntity>(query.ToString(), param);
        }

        /// <summary>
        /// 工種発注区分テーブルにインサートする
        /// </summary>
        /// <param name="entity">設定する値</param>
        /// <returns>更新した数</returns>
        public int Insert(StackAreaOrdererCategoryDBEntity entity)
        {
            // The column list is omitted, so the nine placeholders fill the table's columns by
            // position. Adding, removing or reordering a table column would break this statement.
            var query = new StringBuilder();
            query.Append("INSERT INTO M_StackAreaOrdererCategories");
            query.Append(" VALUES(");
            query.Append(" @StackAreaYear,");
            query.Append(" @StackAreaMonth,");
            query.Append(" @StackAreaRevision,");
            query.Append(" @StackAreaOrdererCategoryCode,");
            query.Append(" @StackAreaOrdererCategoryName,");
            query.Append(" @DisplayOrder,");
            query.Append(" @Enabled,");
            query.Append(" @UpdateUserCode,");
            query.Append(" @UpdateTimestamp)");
            // Every stored value, including DisplayOrder and UpdateTimestamp, comes from the
            // caller; nothing is computed by the database in this insert.
            var param = new
            {
                entity.StackAreaYear,
                entity.StackAreaMonth,
                entity.StackAreaRevision,
                entity.StackAreaOrdererCategoryCode,
                entity.StackAreaOrdererCategoryName,
                entity.DisplayOrder,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp,
            };

            // Execute returns the affected-row count, which is 1 for a stored row. A database
            // error is thrown as an exception, not returned as a count.
            return Connection.Execute(query.ToString(), param);
        }

        /// <summary>
        /// 工種発注区分テーブルから削除する
        /// </summary>
        /// <param name="stackAreaYear">対象年</param>
        /// <param name="stackAreaMonth">対象月</param>
        /// <param name="stackAreaRevision">対象リビジョン</param>
        /// <returns>削除した数</returns>
        public int Delete(string stackAreaYear, string stackAreaMonth, short stackAreaRevision)
        {
            // Removes every category of the version at once, whatever its code. A version with no
            // categories yields 0.
            var query = new StringBuilder();
            query.Append("DELETE FROM M_StackAreaOrdererCategories");
            query.Append(" WHERE StackAreaYear = @StackAreaYear");
            query.Append(" AND StackAreaMonth = @StackAreaMonth");
            query.Append(" AND StackAreaRevision = @StackAreaRevision");
            var param = new
            {
                StackAreaYear = stackAreaYear,
                StackAreaMonth = stackAreaMonth,
                StackAreaRevision = stackAreaRevision,
            };

            return Connection.Execute(query.ToString(), param);
        }
    }
}
