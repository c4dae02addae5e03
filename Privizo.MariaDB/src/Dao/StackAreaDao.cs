/*
 * Reads, adds and removes the areas in M_StackAreas that belong to one stack area year, month,
 * revision and category code. It uses Dapper on the connection held by BaseDao. Select and Delete
 * take the same four keys, so Delete clears exactly the rows that Select returns for those
 * arguments. Insert writes one area at a time and relies on the table's column order rather than a
 * column list. In every method, values travel as named parameters matched to the @ placeholders.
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
    /// 【積算エリアマスタ】
    /// </summary>
    public class StackAreaDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public StackAreaDao(MySqlConnection connection) : base(connection)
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
        public IEnumerable<StackAreaDBEntity> Select(
            string stackAreaYear,
            string stackAreaMonth,
            short stackAreaRevision,
            string stackAreaOrdererCategoryCode)
        {
            // Each fragment starts with a space so the joined statement keeps its words apart; the
            // selected names must match the properties of StackAreaDBEntity, since Dapper maps by
            // name.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" StackAreaYear,");
            builder.Append(" StackAreaMonth,");
            builder.Append(" StackAreaRevision,");
            builder.Append(" StackAreaOrdererCategoryCode,");
            builder.Append(" StackAreaCode,");
            builder.Append(" StackAreaName,");
            builder.Append(" StackAreaType,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp");
            builder.Append(" FROM M_StackAreas");
            // Every key must match; a null argument compares as unknown, which gives an empty
            // result instead of an error.
            builder.Append(" WHERE StackAreaYear = @StackAreaYear");
            builder.Append(" AND StackAreaMonth = @StackAreaMonth");
            builder.Append(" AND StackAreaRevision = @StackAreaRevision");
            builder.Append(" AND StackAreaOrdererCategoryCode = @StackAreaOrdererCategoryCode");

            // No ToArray is applied; with buffered: true, Dapper has already read every row into a
            // list before returning, so enumerating the result more than once does not query
            // again.
            return Connection.Query<StackAreaDBEntity>(builder.ToString(), new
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
        public int Insert(StackAreaDBEntity entity)
        {
            var builder = new StringBuilder();
            // With no column list, the ten placeholders are matched to the table's columns by
            // position, so their order must equal the column order of M_StackAreas, and a change
            // in the table's column count makes the server reject this statement.
            builder.Append("INSERT INTO M_StackAreas");
            builder.Append(" VALUES(");
            builder.Append(" @StackAreaYear,");
            builder.Append(" @StackAreaMonth,");
            builder.Append(" @StackAreaRevision,");
            builder.Append(" @StackAreaOrdererCategoryCode,");
            builder.Append(" @StackAreaCode,");
            builder.Append(" @StackAreaName,");
            builder.Append(" @StackAreaType,");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            // Each member is projected from the entity and becomes a parameter named after its
            // property; a successful insert returns 1.
            return Connection.Execute(builder.ToString(), new
            {
                // ここから更新値
               entity.StackAreaYear,
               entity.StackAreaMonth,
               entity.StackAreaRevision,
               entity.StackAreaOrdererCategoryCode,
               entity.StackAreaCode,
               entity.StackAreaName,
               entity.StackAreaType,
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
            // Deletes every area of the category in that revision at once; for example, a category
            // with five areas returns 5, and a second call with the same keys returns 0.
            builder.Append("DELETE FROM M_StackAreas");
            builder.Append(" WHERE StackAreaYear = @StackAreaYear");
            builder.Append(" AND StackAreaMonth = @StackAreaMonth");
            builder.Append(" AND StackAreaRevision = @StackAreaRevision");
            builder.Append(" AND StackAreaOrdererCategoryCode = @StackAreaOrdererCategoryCode");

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
