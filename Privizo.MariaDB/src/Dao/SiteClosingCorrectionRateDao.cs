/*
 * Reads, adds and removes correction-rate rows in M_SiteClosingCorrectionRates, keyed by site
 * closing correction year, month, revision and category code. SiteClosingSection is a further key,
 * but only for deletion. Each method builds SQL with a StringBuilder and hands values to Dapper as
 * named parameters, matched to the @ placeholders by name. Select returns every section of one
 * category at once, while Delete removes a single section, so removing all the rows one Select
 * returned takes one Delete per distinct SiteClosingSection among them.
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
    /// 【得意先分類部毎現場締補正補正率】
    /// </summary>
    public class SiteClosingCorrectionRateDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public SiteClosingCorrectionRateDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="siteClosingCorrectionYear">現場締補正年度</param>
        /// <param name="siteClosingCorrectionMonth">現場締補正月</param>
        /// <param name="siteClosingCorrectionRevision">現場締補正連番</param>
        /// <param name="siteClosingCorrectionOrdererCategoryCode">現場締補正得意先分類部門コード</param>
        /// <returns>データベース結果セット</returns>
        public IEnumerable<SiteClosingCorrectionRateDBEntity> Select(
            string siteClosingCorrectionYear,
            string siteClosingCorrectionMonth,
            short siteClosingCorrectionRevision,
            string siteClosingCorrectionOrdererCategoryCode)
        {
            // Every fragment begins with a space so the joined text keeps its words apart; the
            // selected names must match the properties of SiteClosingCorrectionRateDBEntity, since
            // Dapper maps columns to properties by name and leaves unmatched properties at their
            // defaults.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingCorrectionYear,");
            builder.Append(" SiteClosingCorrectionMonth,");
            builder.Append(" SiteClosingCorrectionRevision,");
            builder.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" SiteClosingSection,");
            builder.Append(" AccomplishCode,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" CorrectionRate,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp");
            builder.Append(" FROM M_SiteClosingCorrectionRates");
            // All four keys are required, and SiteClosingSection is not filtered, so rows of every
            // section of the category come back together, in whatever order the server returns
            // them since no ORDER BY is given.
            builder.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            builder.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            builder.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");
            builder.Append(" AND SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");

            // With buffered: true every row is read before the call returns, and ToArray turns the
            // list into an array; a category with no rates yields an empty array.
            return Connection.Query<SiteClosingCorrectionRateDBEntity>(builder.ToString(), new
            {
                // ここから条件値
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = siteClosingCorrectionRevision,
                SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode
            }, buffered: true).ToArray(); // SQLを実行しバインドしたいオブジェクト名を設定
        }

        /// <summary>
        /// 新規登録
        /// </summary>
        /// <param name="entity">登録対象データ</param>
        /// <returns>影響を受けた行の数</returns>
        public int Insert(SiteClosingCorrectionRateDBEntity entity)
        {
            // The placeholders follow the column list one for one, and each placeholder needs a
            // member of the same name in the anonymous object below.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrectionRates( ");
            builder.Append(" SiteClosingCorrectionYear,");
            builder.Append(" SiteClosingCorrectionMonth,");
            builder.Append(" SiteClosingCorrectionRevision,");
            builder.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" SiteClosingSection,");
            builder.Append(" AccomplishCode,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" CorrectionRate,");
            builder.Append(" Enabled,");
            builder.Append(" UpdateUserCode,");
            builder.Append(" UpdateTimestamp) ");
            builder.Append(" VALUES ( ");
            builder.Append(" @SiteClosingCorrectionYear,");
            builder.Append(" @SiteClosingCorrectionMonth,");
            builder.Append(" @SiteClosingCorrectionRevision,");
            builder.Append(" @SiteClosingCorrectionOrdererCategoryCode,");
            builder.Append(" @SiteClosingSection,");
            builder.Append(" @AccomplishCode,");
            builder.Append(" @CorrectionKindSequence,");
            builder.Append(" @CorrectionRate,");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            // Parameter names come from the projected entity properties, so renaming a property on
            // the entity also renames its parameter and breaks the match with the placeholder; a
            // successful insert returns 1.
            return Connection.Execute(builder.ToString(), new
            {
                // ここから更新値
                 entity.SiteClosingCorrectionYear,
                 entity.SiteClosingCorrectionMonth,
                 entity.SiteClosingCorrectionRevision,
                 entity.SiteClosingCorrectionOrdererCategoryCode,
                 entity.SiteClosingSection,
                 entity.AccomplishCode,
                 entity.CorrectionKindSequence,
                 entity.CorrectionRate,
                 entity.Enabled,
                 entity.UpdateUserCode,
                 entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="siteClosingCorrectionYear">現場締補正年度</param>
        /// <param name="siteClosingCorrectionMonth">現場締補正月</param>
        /// <param name="siteClosingCorrectionRevision">現場締補正連番</param>
        /// <param name="siteClosingCorrectionOrdererCategoryCode">現場締補正得意先分類部門コード</param>
        /// <param name="siteClosingSection">現場締補正区分</param>
        /// <returns>影響を受けた行の数</returns>
        public int Delete(
            string siteClosingCorrectionYear,
            string siteClosingCorrectionMonth,
            short siteClosingCorrectionRevision,
            string siteClosingCorrectionOrdererCategoryCode,
            short siteClosingSection)
        {
            // Five keys narrow the delete to one section of one category; for example, a category
            // holding sections 1 and 2 needs two calls, each returning the number of rate rows it
            // removed for that section.
            var builder = new StringBuilder();
            builder.Append("DELETE FROM M_SiteClosingCorrectionRates");
            builder.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            builder.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            builder.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");
            builder.Append(" AND SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");
            builder.Append(" AND SiteClosingSection = @SiteClosingSection");

            // A call for a section that has no rows changes nothing and returns 0.
            return Connection.Execute(builder.ToString(), new
            {
                // ここから更新値
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = siteClosingCorrectionRevision,
                SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode,
                SiteClosingSection = siteClosingSection
            });
        }
    }
}
