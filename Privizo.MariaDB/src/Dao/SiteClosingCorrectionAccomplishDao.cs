/*
 * Reads, adds and removes rows of M_SiteClosingCorrectionAccomplishes through Dapper, on the
 * connection held by BaseDao. Rows are keyed by a period (year, month, revision and orderer
 * category code) plus a section. Select reads a whole period ordered by AccomplishOrder, and
 * Delete clears one section. Insert never takes AccomplishOrder from the entity; it computes the
 * next number in the database. Deleting a section and inserting its entries again in sequence
 * therefore numbers them 1, 2, 3 and so on in insertion order.
 */
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// AccomplishOrder is assigned by the database during Insert, so the entity's own value only
    /// matters on rows that Select reads back.
    /// </summary>
    public class SiteClosingCorrectionAccomplishDao : BaseDao
    {
        public SiteClosingCorrectionAccomplishDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Returns all sections of the period sorted by AccomplishOrder. Because each section
        /// numbers from 1, rows from different sections interleave, for example section 1 order 1,
        /// section 2 order 1, then section 1 order 2. An empty array is returned when nothing
        /// matches.
        /// </summary>
        public IEnumerable<SiteClosingCorrectionAccomplishDBEntity> Select(
            string siteClosingCorrectionYear,
            string siteClosingCorrectionMonth,
            short siteClosingCorrectionRevision,
            string siteClosingCorrectionOrdererCategoryCode
        )
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" SiteClosingCorrectionYear,");
            sql.Append(" SiteClosingCorrectionMonth,");
            sql.Append(" SiteClosingCorrectionRevision,");
            sql.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            sql.Append(" SiteClosingSection,");
            sql.Append(" AccomplishCode,");
            sql.Append(" AccomplishOrder,");
            sql.Append(" LocalAccomplishName,");
            sql.Append(" DefaultSetting,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_SiteClosingCorrectionAccomplishes");
            sql.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            sql.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            sql.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");
            sql.Append(" AND SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");
            // The sort uses AccomplishOrder alone. The relative order of rows with equal
            // AccomplishOrder values, such as rows from different sections, is not fixed.
            sql.Append(" ORDER BY AccomplishOrder");
            return this.Connection.Query<SiteClosingCorrectionAccomplishDBEntity>(sql.ToString(), new
            {
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = siteClosingCorrectionRevision,
                SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode
            }).ToArray();
        }

        /// <summary>
        /// Inserts one row and returns the affected-row count. The AccomplishOrder value is worked
        /// out inside the statement rather than taken from the entity.
        /// </summary>
        public int Insert(SiteClosingCorrectionAccomplishDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_SiteClosingCorrectionAccomplishes( ");
            sql.Append(" SiteClosingCorrectionYear,");
            sql.Append(" SiteClosingCorrectionMonth,");
            sql.Append(" SiteClosingCorrectionRevision,");
            sql.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            sql.Append(" SiteClosingSection,");
            sql.Append(" AccomplishCode,");
            sql.Append(" AccomplishOrder,");
            sql.Append(" LocalAccomplishName,");
            sql.Append(" DefaultSetting,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp) ");
            sql.Append(" VALUES ( ");
            sql.Append(" @SiteClosingCorrectionYear,");
            sql.Append(" @SiteClosingCorrectionMonth,");
            sql.Append(" @SiteClosingCorrectionRevision,");
            sql.Append(" @SiteClosingCorrectionOrdererCategoryCode,");
            sql.Append(" @SiteClosingSection,");
            sql.Append(" @AccomplishCode,");
            // This subquery fills the AccomplishOrder column. It takes the highest existing order
            // among rows with the same period and section, then adds one.
            sql.Append(" (SELECT ");
            // If the section already has orders 1, 2 and 3, MAX gives 3 and the new row gets 4. If
            // the section is empty, MAX is NULL, NULL + 1 stays NULL, and COALESCE returns 1.
            sql.Append(" COALESCE(MAX(MS.AccomplishOrder) + 1, 1) AS AccomplishOrder");
            sql.Append(" FROM M_SiteClosingCorrectionAccomplishes MS");
            // The same named parameters are used both for the row's own key values and for the
            // subquery filter, so the number is always computed within the section being inserted
            // into.
            sql.Append(" WHERE MS.SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            sql.Append(" AND MS.SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            sql.Append(" AND MS.SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");
            sql.Append(" AND MS.SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");
            sql.Append(" AND MS.SiteClosingSection = @SiteClosingSection),");
            sql.Append(" @LocalAccomplishName,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // The anonymous object has no AccomplishOrder member, because the SQL computes that
            // value and never refers to an @AccomplishOrder parameter.
            return this.Connection.Execute(sql.ToString(), new
            {
                SiteClosingCorrectionYear = entity.SiteClosingCorrectionYear,
                SiteClosingCorrectionMonth = entity.SiteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = entity.SiteClosingCorrectionRevision,
                SiteClosingCorrectionOrdererCategoryCode = entity.SiteClosingCorrectionOrdererCategoryCode,
                SiteClosingSection = entity.SiteClosingSection,
                AccomplishCode = entity.AccomplishCode,
                LocalAccomplishName = entity.LocalAccomplishName,
                DefaultSetting = entity.DefaultSetting,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// Removes all rows of one section within the period and returns how many were deleted.
        /// Inserts made afterwards start numbering again from 1.
        /// </summary>
        public int Delete(string siteClosingCorrectionYear
            , string siteClosingCorrectionMonth
            , short siteClosingCorrectionRevision
            , string siteClosingCorrectionOrdererCategoryCode
            , short siteClosingSection)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_SiteClosingCorrectionAccomplishes ");
            sql.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            sql.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            sql.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");
            sql.Append(" AND SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");
            sql.Append(" AND SiteClosingSection = @SiteClosingSection");
            // The five values fill the WHERE placeholders. SiteClosingSection must be the same
            // short value that was stored when the rows were inserted.
            return this.Connection.Execute(sql.ToString(), new
            {
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = siteClosingCorrectionRevision,
                SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode,
                SiteClosingSection = siteClosingSection,
            });
        }
    }
}
