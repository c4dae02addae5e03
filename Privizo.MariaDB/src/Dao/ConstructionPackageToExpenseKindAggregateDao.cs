/*
 * Reads, adds and removes rows of C_ConstructionPackagesToExpenseKindAggregates. Each row links a
 * package code to an expense kind aggregate code and a default setting, under a year, month,
 * revision, orderer category and standard category. SQL is built in a StringBuilder, named
 * parameters are bound from an anonymous object, and Dapper executes the statement on the base
 * class's connection. Select and Delete share the same five-key filter, so deleting and then
 * inserting rebuilds exactly the set that Select reads back. No status column appears in the SQL,
 * so all matching rows are read or removed.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 標準パッケージ⇔費用集計先テーブル操作クラス
    /// </summary>
    public class ConstructionPackageToExpenseKindAggregateDao : Dao.Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション情報</param>
        public ConstructionPackageToExpenseKindAggregateDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースから、指定した年度・月・改定回数・発注者区分コード・標準カテゴリCDに紐づいた標準パッケージ⇔費用集計先を取得する
        /// </summary>
        /// <param name="constructionPackageYear">年度</param>
        /// <param name="constructionPackageMonth">月</param>
        /// <param name="constructionPackageRevision">改定回数</param>
        /// <param name="constructionPackageOrdererCategoryCode">発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">標準カテゴリCD</param>
        /// <returns>年度・月・改定回数・発注者区分コード・標準カテゴリCDに紐づいた標準パッケージ⇔費用集計先</returns>
        public List<ConstructionPackageToExpenseKindAggregateDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // Every piece after SELECT begins with a space; without it, neighbouring words would
            // fuse and the statement would fail to parse.
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("SELECT");
            // Each alias equals its column name, which is how Dapper pairs columns with the
            // properties of ConstructionPackageToExpenseKindAggregateDBEntity; a property with no
            // matching column keeps its default.
            sqlBuf.Append(" MCPTEKA.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuf.Append(" MCPTEKA.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuf.Append(" MCPTEKA.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuf.Append(" MCPTEKA.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sqlBuf.Append(" MCPTEKA.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sqlBuf.Append(" MCPTEKA.ConstructionPackageCode AS ConstructionPackageCode,");
            sqlBuf.Append(" MCPTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            // DefaultSetting is returned as stored and is not interpreted here.
            sqlBuf.Append(" MCPTEKA.DefaultSetting AS DefaultSetting");
            sqlBuf.Append(" FROM C_ConstructionPackagesToExpenseKindAggregates MCPTEKA");
            // The AND terms are in a different order from the parameter list, which does not
            // affect which rows match. No ORDER BY is given, so callers receive rows in an
            // unspecified order.
            sqlBuf.Append(" WHERE MCPTEKA.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sqlBuf.Append(" AND MCPTEKA.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND MCPTEKA.ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND MCPTEKA.ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND MCPTEKA.ConstructionPackageYear = @ConstructionPackageYear");

            // Names must equal the @ placeholders; the revision travels as a short and the other
            // keys as strings.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // Returns a fully read list that is empty when nothing matches; a null key is sent as
            // SQL NULL and matches no row.
            return Connection.Query<ConstructionPackageToExpenseKindAggregateDBEntity>(sqlBuf.ToString(), param).ToList();
        }

        /// <summary>
        /// データベースに、指定した標準パッケージ⇔費用集計先を登録する
        /// </summary>
        /// <param name="entity">標準パッケージ⇔費用集計先</param>
        /// <returns>挿入件数</returns>
        public int Insert(ConstructionPackageToExpenseKindAggregateDBEntity entity)
        {
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("INSERT INTO C_ConstructionPackagesToExpenseKindAggregates");
            // Without a column list, the eight values fill the columns by position, so this
            // sequence must track the table layout.
            sqlBuf.Append(" VALUES(");
            sqlBuf.Append(" @ConstructionPackageYear,");
            sqlBuf.Append(" @ConstructionPackageMonth,");
            sqlBuf.Append(" @ConstructionPackageRevision,");
            sqlBuf.Append(" @ConstructionPackageOrdererCategoryCode,");
            sqlBuf.Append(" @ConstructionPackageStandardCategoryCode,");
            sqlBuf.Append(" @ConstructionPackageCode,");
            sqlBuf.Append(" @ExpenseKindAggregateCode,");
            sqlBuf.Append(" @DefaultSetting)");

            // All eight values are taken from the entity unchanged.
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                DefaultSetting = entity.DefaultSetting
            };

            // Returns the affected row count, normally 1; a rejection by the database arrives as
            // an exception, not as 0.
            return Connection.Execute(sqlBuf.ToString(), param);
        }

        /// <summary>
        /// 指定した年度・月・改定回数・発注者区分コード・標準カテゴリCDに紐づいた標準パッケージ⇔費用集計先を削除する
        /// </summary>
        /// <param name="constructionPackageYear">年度</param>
        /// <param name="constructionPackageMonth">月</param>
        /// <param name="constructionPackageRevision">改定回数</param>
        /// <param name="constructionPackageOrdererCategoryCode">発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">標準カテゴリCD</param>
        /// <returns>削除件数</returns>
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            StringBuilder sqlBuf = new StringBuilder();

            // The filter stops at the standard category, so the links of every package code in
            // that category are deleted together.
            sqlBuf.Append("DELETE FROM C_ConstructionPackagesToExpenseKindAggregates");
            sqlBuf.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sqlBuf.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // Returns how many rows were removed: 0 for an empty category or for any null
            // argument.
            return Connection.Execute(sqlBuf.ToString(), param);
        }
    }
}
