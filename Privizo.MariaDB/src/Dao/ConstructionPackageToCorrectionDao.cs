/*
 * Reads, adds and removes rows of C_ConstructionPackagesToCorrections. Each row pairs a package
 * code with a correction code and a default setting, under a year, month, revision, orderer
 * category and standard category. Each method assembles its SQL in a StringBuilder, binds named
 * parameters from an anonymous object, and runs the statement with Dapper on the connection held
 * by the base class. Select and Delete filter on the same five keys, so a Delete followed by
 * Inserts replaces exactly the rows Select returned for that category. None of the SQL here refers
 * to an Enabled or update column, so nothing filters by status or stamps the updater.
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
    /// 標準パッケージ⇔補正テーブル操作クラス
    /// </summary>
    public class ConstructionPackageToCorrectionDao : Dao.Bases.BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション情報</param>
        public ConstructionPackageToCorrectionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// データベースから、指定した年度・月・改定回数・発注者区分コード・標準カテゴリCDに紐づいた標準パッケージ⇔補正を取得する
        /// </summary>
        /// <param name="constructionPackageYear">年度</param>
        /// <param name="constructionPackageMonth">月</param>
        /// <param name="constructionPackageRevision">改定回数</param>
        /// <param name="constructionPackageOrdererCategoryCode">発注者区分コード</param>
        /// <param name="constructionPackageStandardCategoryCode">標準カテゴリCD</param>
        /// <returns>年度・月・改定回数・発注者区分コード・標準カテゴリCDに紐づいた標準パッケージ⇔補正</returns>
        public List<ConstructionPackageToCorrectionDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // Each appended piece after SELECT starts with a space so the parts join into one
            // statement.
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("SELECT");
            // Aliases equal the column names, and Dapper uses them to fill the same-named
            // properties of ConstructionPackageToCorrectionDBEntity.
            sqlBuf.Append(" MCPTC.ConstructionPackageYear AS ConstructionPackageYear,");
            sqlBuf.Append(" MCPTC.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sqlBuf.Append(" MCPTC.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sqlBuf.Append(" MCPTC.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sqlBuf.Append(" MCPTC.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sqlBuf.Append(" MCPTC.ConstructionPackageCode AS ConstructionPackageCode,");
            sqlBuf.Append(" MCPTC.CorrectionCode AS CorrectionCode,");
            // DefaultSetting and DefaultSettingValue are returned as stored; this method does not
            // interpret them.
            sqlBuf.Append(" MCPTC.DefaultSetting AS DefaultSetting,");
            sqlBuf.Append(" MCPTC.DefaultSettingValue AS DefaultSettingValue");
            sqlBuf.Append(" FROM C_ConstructionPackagesToCorrections MCPTC");
            // The keys are compared in the reverse of the parameter order, which does not change
            // which rows match. There is no ORDER BY, so the row order is not defined.
            sqlBuf.Append(" WHERE MCPTC.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sqlBuf.Append(" AND MCPTC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sqlBuf.Append(" AND MCPTC.ConstructionPackageRevision = @ConstructionPackageRevision");
            sqlBuf.Append(" AND MCPTC.ConstructionPackageMonth = @ConstructionPackageMonth");
            sqlBuf.Append(" AND MCPTC.ConstructionPackageYear = @ConstructionPackageYear");

            // Property names must equal the @ placeholders; the revision is sent as a short.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
            };

            // Returns a list that is empty when no row matches; a null argument becomes SQL NULL
            // and matches nothing.
            return Connection.Query<ConstructionPackageToCorrectionDBEntity>(sqlBuf.ToString(), param).ToList();
        }

        /// <summary>
        /// データベースに、指定した標準パッケージ⇔補正を登録する
        /// </summary>
        /// <param name="entity">標準パッケージ⇔補正</param>
        /// <returns>挿入件数</returns>
        public int Insert(ConstructionPackageToCorrectionDBEntity entity)
        {
            StringBuilder sqlBuf = new StringBuilder();

            sqlBuf.Append("INSERT INTO C_ConstructionPackagesToCorrections");
            // No column list is given, so the nine values are matched to the table's columns by
            // position, and this order must follow the table definition.
            sqlBuf.Append(" VALUES(");
            sqlBuf.Append(" @ConstructionPackageYear,");
            sqlBuf.Append(" @ConstructionPackageMonth,");
            sqlBuf.Append(" @ConstructionPackageRevision,");
            sqlBuf.Append(" @ConstructionPackageOrdererCategoryCode,");
            sqlBuf.Append(" @ConstructionPackageStandardCategoryCode,");
            sqlBuf.Append(" @ConstructionPackageCode,");
            sqlBuf.Append(" @CorrectionCode,");
            sqlBuf.Append(" @DefaultSetting,");
            sqlBuf.Append(" @DefaultSettingValue)");

            // Every value comes straight from the entity; no key or default is computed here.
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                CorrectionCode = entity.CorrectionCode,
                DefaultSetting = entity.DefaultSetting,
                DefaultSettingValue = entity.DefaultSettingValue
            };

            // Returns the affected row count, normally 1; a database error surfaces as an
            // exception rather than as 0.
            return Connection.Execute(sqlBuf.ToString(), param);
        }

        /// <summary>
        /// 指定した年度・月・改定回数・発注者区分コード・標準カテゴリCDに紐づいた標準パッケージ⇔補正を削除する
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

            // There is no package code condition, so this removes every package's correction rows
            // in the category, not those of a single package.
            sqlBuf.Append("DELETE FROM C_ConstructionPackagesToCorrections");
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

            // Returns the number of rows deleted: 0 when the category has none or when an argument
            // is null.
            return Connection.Execute(sqlBuf.ToString(), param);
        }
    }
}
