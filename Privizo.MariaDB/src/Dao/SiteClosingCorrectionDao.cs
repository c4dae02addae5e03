/*
 * Reads, adds and removes rows of M_SiteClosingCorrections through Dapper, on the MySqlConnection
 * held by BaseDao. Each row belongs to a period (year, month, revision and orderer category code)
 * and a section. It holds display names and icon file names for a market unit price correction and
 * a standard unit price correction. Select returns every section of a period, while Delete removes
 * a single section. Neither Insert nor Delete opens a transaction, so any grouping of these calls
 * is up to the caller.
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
    /// Each period and section pairs one market and one standard display name with its icon file
    /// name. This class only moves those values and does not check them.
    /// </summary>
    public class SiteClosingCorrectionDao : BaseDao
    {
        /// <summary>
        /// The connection is passed to BaseDao unchanged. Opening it, and any transaction, is left
        /// to whoever supplies it.
        /// </summary>
        public SiteClosingCorrectionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Filters on all four period values and returns every section of that period, in no set
        /// order because there is no ORDER BY. The result is an empty array when no row matches.
        /// </summary>
        public IEnumerable<SiteClosingCorrectionDBEntity> Select(
            string siteClosingCorrectionYear,
            string siteClosingCorrectionMonth,
            short siteClosingCorrectionRevision,
            string siteClosingCorrectionOrdererCategoryCode
        )
        {
            // Dapper fills the entity's properties from these column names. A property with no
            // matching column keeps its default value.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" SiteClosingCorrectionYear,");
            sql.Append(" SiteClosingCorrectionMonth,");
            sql.Append(" SiteClosingCorrectionRevision,");
            sql.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            sql.Append(" SiteClosingSection,");
            sql.Append(" MarketUnitPriceCorrectionDisplayName,");
            sql.Append(" MarketUnitPriceCorrectionIconFileName,");
            sql.Append(" StandardUnitPriceCorrectionDisplayName,");
            sql.Append(" StandardUnitPriceCorrectionIconFileName,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            // There is a trailing space after the table name, but that has no effect, because the
            // next fragment also starts with a space.
            sql.Append(" FROM M_SiteClosingCorrections ");
            sql.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            sql.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            sql.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");
            sql.Append(" AND SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");
            // ToArray reads every row before the method returns, so the caller gets a complete
            // array rather than a lazy sequence.
            return this.Connection.Query<SiteClosingCorrectionDBEntity>(sql.ToString(), new
            {
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = siteClosingCorrectionRevision,
                SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode
            }).ToArray();
        }

        /// <summary>
        /// Inserts one row from the entity and returns Execute's affected-row count.
        /// </summary>
        public int Insert(SiteClosingCorrectionDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            // With explicit columns, each value lands in its named column no matter how the
            // table's columns are ordered.
            sql.Append("INSERT INTO M_SiteClosingCorrections( ");
            sql.Append(" SiteClosingCorrectionYear,");
            sql.Append(" SiteClosingCorrectionMonth,");
            sql.Append(" SiteClosingCorrectionRevision,");
            sql.Append(" SiteClosingCorrectionOrdererCategoryCode,");
            sql.Append(" SiteClosingSection,");
            sql.Append(" MarketUnitPriceCorrectionDisplayName,");
            sql.Append(" MarketUnitPriceCorrectionIconFileName,");
            sql.Append(" StandardUnitPriceCorrectionDisplayName,");
            sql.Append(" StandardUnitPriceCorrectionIconFileName,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp) ");
            sql.Append(" VALUES ( ");
            sql.Append(" @SiteClosingCorrectionYear,");
            sql.Append(" @SiteClosingCorrectionMonth,");
            sql.Append(" @SiteClosingCorrectionRevision,");
            sql.Append(" @SiteClosingCorrectionOrdererCategoryCode,");
            sql.Append(" @SiteClosingSection,");
            sql.Append(" @MarketUnitPriceCorrectionDisplayName,");
            sql.Append(" @MarketUnitPriceCorrectionIconFileName,");
            sql.Append(" @StandardUnitPriceCorrectionDisplayName,");
            sql.Append(" @StandardUnitPriceCorrectionIconFileName,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // The anonymous property names must match the twelve placeholders. All of them come
            // from the entity, with nothing computed in SQL.
            return this.Connection.Execute(sql.ToString(), new
            {
                SiteClosingCorrectionYear = entity.SiteClosingCorrectionYear,
                SiteClosingCorrectionMonth = entity.SiteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = entity.SiteClosingCorrectionRevision,
                SiteClosingCorrectionOrdererCategoryCode = entity.SiteClosingCorrectionOrdererCategoryCode,
                SiteClosingSection = entity.SiteClosingSection,
                MarketUnitPriceCorrectionDisplayName = entity.MarketUnitPriceCorrectionDisplayName,
                MarketUnitPriceCorrectionIconFileName = entity.MarketUnitPriceCorrectionIconFileName,
                StandardUnitPriceCorrectionDisplayName = entity.StandardUnitPriceCorrectionDisplayName,
                StandardUnitPriceCorrectionIconFileName = entity.StandardUnitPriceCorrectionIconFileName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            });
        }

        /// <summary>
        /// Deletes the rows for one section of the period and returns how many were removed. The
        /// result is 0 when none match.
        /// </summary>
        public int Delete(string siteClosingCorrectionYear, string siteClosingCorrectionMonth, short siteClosingCorrectionRevision, string siteClosingCorrectionOrdererCategoryCode, short siteClosingSection)
        {
            // All five conditions must match, so the rows of the period's other sections are left
            // in place.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_SiteClosingCorrections");
            sql.Append(" WHERE SiteClosingCorrectionYear = @SiteClosingCorrectionYear");
            sql.Append(" AND SiteClosingCorrectionMonth = @SiteClosingCorrectionMonth");
            sql.Append(" AND SiteClosingCorrectionRevision = @SiteClosingCorrectionRevision");
            sql.Append(" AND SiteClosingCorrectionOrdererCategoryCode = @SiteClosingCorrectionOrdererCategoryCode");
            sql.Append(" AND SiteClosingSection = @SiteClosingSection");
            // SiteClosingSection is a short here, so callers pass the same numeric section value
            // that Insert stored.
            return this.Connection.Execute(sql.ToString(), new
            {
                SiteClosingCorrectionYear = siteClosingCorrectionYear,
                SiteClosingCorrectionMonth = siteClosingCorrectionMonth,
                SiteClosingCorrectionRevision = siteClosingCorrectionRevision,
                SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode,
                SiteClosingSection = siteClosingSection
            });
        }
    }
}
