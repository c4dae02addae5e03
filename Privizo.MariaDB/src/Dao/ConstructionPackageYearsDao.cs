/*
 * Lists, adds and removes rows of M_ConstructionPackageYears, each identified by year, month and
 * revision. SQL is built in a StringBuilder and run through Dapper on the base class's connection,
 * with parameters bound by name from anonymous objects. Both Select overloads return only enabled
 * rows, newest first. The second overload joins M_ConstructionPackageOrdererCategories and
 * M_ConstructionPackageStandardCategories. It keeps only the year-month-revision entries that have
 * the given orderer category code and, under that code, the given standard category code.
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
    /// 公表パッケージテーブル操作クラス
    /// </summary>
    public class ConstructionPackageYearsDao : Dao.Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション情報</param>
        public ConstructionPackageYearsDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースから、有効な公表パッケージを取得する
        /// </summary>
        /// <returns>有効な公表パッケージ</returns>
        public List<ConstructionPackageYearsDBEntity> Select()
        {
            // Pieces after SELECT start with a space so they join into one valid statement.
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("SELECT");
            sqlBuf.Append(" MCPY.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuf.Append(" MCPY.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuf.Append(" MCPY.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuf.Append(" MCPY.Enabled AS Enabled,");
            sqlBuf.Append(" MCPY.UpdateUserCode AS UpdateUserCode,");
            sqlBuf.Append(" MCPY.UpdateTimestamp AS UpdateTimestamp");
            sqlBuf.Append(" FROM M_ConstructionPackageYears MCPY");
            // Only enabled rows are listed, whereas Delete below ignores this flag.
            sqlBuf.Append(" WHERE MCPY.Enabled = True");
            // Year and month are concatenated as text and sorted in descending order, then by
            // revision descending; for example, '2024' and '04' become '202404'. This matches
            // calendar order only while every year value and every month value has the same width.
            // For an equal year-month, revision 2 comes before revision 1.
            sqlBuf.Append(" ORDER BY CONCAT(MCPY.ConstructionPackageYear, MCPY.ConstructionPackageMonth) DESC, MCPY.ConstructionPackageRevision DESC");

            // No parameters are needed; the result is an empty list when no enabled row exists.
            return Connection.Query<ConstructionPackageYearsDBEntity>(sqlBuf.ToString()).ToList();
        }

        /// <summary>
        /// データベースから、有効な公表パッケージを取得する
        /// </summary>
        /// <param name="constructionPackageOrdererCategoryCode">発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">標準カテゴリCD</param>
        /// <returns>有効な公表パッケージ</returns>
        public List<ConstructionPackageYearsDBEntity> Select(string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("SELECT");
            sqlBuf.Append(" MCPY.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuf.Append(" MCPY.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuf.Append(" MCPY.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuf.Append(" MCPY.Enabled AS Enabled,");
            sqlBuf.Append(" MCPY.UpdateUserCode AS UpdateUserCode,");
            sqlBuf.Append(" MCPY.UpdateTimestamp AS UpdateTimestamp");
            sqlBuf.Append(" FROM M_ConstructionPackageYears MCPY");
            // The INNER JOIN drops any year-month-revision that has no orderer category row with
            // the given code.
            sqlBuf.Append(" INNER JOIN M_ConstructionPackageOrdererCategories MCPOC");
            // The orderer code is compared to the parameter inside ON rather than in WHERE; with
            // an inner join the result is the same.
            sqlBuf.Append(" ON MCPOC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND MCPOC.ConstructionPackageRevision = MCPY.ConstructionPackageRevision");
            sqlBuf.Append(" AND MCPOC.ConstructionPackageMonth = MCPY.ConstructionPackageMonth");
            sqlBuf.Append(" AND MCPOC.ConstructionPackageYear = MCPY.ConstructionPackageYear");
            // A second inner join requires the given standard category to exist under that orderer
            // for the same year, month and revision. Unlike the standard category Select, it does
            // not check that category's Enabled flag.
            sqlBuf.Append(" INNER JOIN M_ConstructionPackageStandardCategories MCPSC");
            sqlBuf.Append(" ON MCPSC.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageOrdererCategoryCode = MCPOC.ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageRevision = MCPOC.ConstructionPackageRevision");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageMonth = MCPOC.ConstructionPackageMonth");
            sqlBuf.Append(" AND MCPSC.ConstructionPackageYear = MCPOC.ConstructionPackageYear");
            sqlBuf.Append(" WHERE MCPY.Enabled = True");
            sqlBuf.Append(" ORDER BY CONCAT(MCPY.ConstructionPackageYear, MCPY.ConstructionPackageMonth) DESC, MCPY.ConstructionPackageRevision DESC");

            // Only the two codes are bound, while year, month and revision come from the joined
            // rows. A null code matches nothing and gives an empty list.
            var param = new
            {
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
            };

            return Connection.Query<ConstructionPackageYearsDBEntity>(sqlBuf.ToString(), param).ToList();
        }

        /// <summary>
        /// データベースに、指定した公表パッケージを登録する
        /// </summary>
        /// <param name="entity">公表パッケージ</param>
        /// <returns>挿入件数</returns>
        public int Insert(ConstructionPackageYearsDBEntity entity)
        {
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("INSERT INTO M_ConstructionPackageYears");
            // No column list is given, so the six values fill the columns by position and must
            // follow the table's column order.
            sqlBuf.Append(" VALUES(");
            sqlBuf.Append(" @ConstructionPackageYear,");
            sqlBuf.Append(" @ConstructionPackageMonth,");
            sqlBuf.Append(" @ConstructionPackageRevision,");
            sqlBuf.Append(" @Enabled,");
            sqlBuf.Append(" @UpdateUserCode,");
            sqlBuf.Append(" @UpdateTimestamp)");

            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected row count, normally 1; a database rejection is raised as an
            // exception.
            return Connection.Execute(sqlBuf.ToString(), param);
        }

        /// <summary>
        /// 指定した年度・月・改定回数に紐づいた公表パッケージを削除する
        /// </summary>
        /// <param name="constructionPackageYear">年度</param>
        /// <param name="constructionPackageMonth">月</param>
        /// <param name="constructionPackageRevision">改定回数</param>
        /// <returns>削除件数</returns>
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision)
        {
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("DELETE FROM M_ConstructionPackageYears");
            // Matches all three keys with no Enabled condition, so a disabled entry is deleted
            // too.
            sqlBuf.Append(" WHERE ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision
            };

            // Returns the number of rows removed: 0 when no entry has that key or when an argument
            // is null.
            return Connection.Execute(sqlBuf.ToString(), param);
        }
    }
}
