/*
 * Reads and writes rows of C_UnitPriceKindsToReports, each tying a unit price key (district code,
 * year, month, revision) to a report category of a given report year, month and revision with a
 * Priority. Both reads join M_ReportCategories to add the category name: Select for one unit price
 * key ordered by Priority, SelectAll for every key grouped by key. Unlike DisplayOrder in the
 * price table links, Priority is supplied by the caller on Insert. Delete removes all report links
 * of one unit price key. Each method runs one Dapper statement on the constructor's connection.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class UnitPriceKindToReportDao : BaseDao
    {
        /// <summary>
        /// The connection goes to BaseDao and is used through its Connection member; this class
        /// never opens, closes or disposes it.
        /// </summary>
        public UnitPriceKindToReportDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Select
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <returns>IEnumerable UnitPriceKindToReportDBEntity</returns>
        public IEnumerable<UnitPriceKindToReportDBEntity> Select(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
        {
            // Returns the report links of one unit price key with their category names, lowest
            // Priority first.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CUPKTRPT.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sql.Append(" CUPKTRPT.UnitPriceYear AS UnitPriceYear,");
            sql.Append(" CUPKTRPT.UnitPriceMonth AS UnitPriceMonth,");
            sql.Append(" CUPKTRPT.UnitPriceRevision AS UnitPriceRevision,");
            sql.Append(" CUPKTRPT.ReportYear AS ReportYear,");
            sql.Append(" CUPKTRPT.ReportMonth AS ReportMonth,");
            sql.Append(" CUPKTRPT.ReportRevision AS ReportRevision,");
            sql.Append(" MRPTC.ReportCategoryCode AS ReportCategoryCode,");
            sql.Append(" MRPTC.ReportCategoryName AS ReportCategoryName,");
            sql.Append(" CUPKTRPT.Priority AS Priority");
            sql.Append(" FROM C_UnitPriceKindsToReports CUPKTRPT");
            // INNER JOIN drops any link whose category code, year, month and revision have no
            // matching master row.
            sql.Append(" INNER JOIN M_ReportCategories MRPTC");
            sql.Append(" ON MRPTC.ReportCategoryCode = CUPKTRPT.ReportCategoryCode");
            sql.Append(" AND MRPTC.ReportRevision = CUPKTRPT.ReportRevision");
            sql.Append(" AND MRPTC.ReportMonth = CUPKTRPT.ReportMonth");
            sql.Append(" AND MRPTC.ReportYear = CUPKTRPT.ReportYear");
            // The filter lists the key parts in reverse order, which does not change the result;
            // all four must match.
            sql.Append(" WHERE CUPKTRPT.UnitPriceRevision = @UnitPriceRevision");
            sql.Append(" AND CUPKTRPT.UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND CUPKTRPT.UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND CUPKTRPT.UnitPriceDistrictCode = @UnitPriceDistrictCode");
            // Rows with equal Priority come back in unspecified order.
            sql.Append(" ORDER BY CUPKTRPT.Priority");

            // Parameter names must equal the @ placeholders, since Dapper binds by name.
            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };

            return Connection.Query<UnitPriceKindToReportDBEntity>(sql.ToString(), param);
        }

        /// <summary>
        /// SelectAll
        /// </summary>
        /// <returns>All unit price kinds to reports</returns>
        public IEnumerable<UnitPriceKindToReportDBEntity> SelectAll()
        {
            // Same columns and join as Select, with no filter, so every link in the table is read
            // in one call.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" CUPKTRPT.UnitPriceDistrictCode AS UnitPriceDistrictCode,");
            sql.Append(" CUPKTRPT.UnitPriceYear AS UnitPriceYear,");
            sql.Append(" CUPKTRPT.UnitPriceMonth AS UnitPriceMonth,");
            sql.Append(" CUPKTRPT.UnitPriceRevision AS UnitPriceRevision,");
            sql.Append(" CUPKTRPT.ReportYear AS ReportYear,");
            sql.Append(" CUPKTRPT.ReportMonth AS ReportMonth,");
            sql.Append(" CUPKTRPT.ReportRevision AS ReportRevision,");
            sql.Append(" MRPTC.ReportCategoryCode AS ReportCategoryCode,");
            sql.Append(" MRPTC.ReportCategoryName AS ReportCategoryName,");
            sql.Append(" CUPKTRPT.Priority AS Priority");
            sql.Append(" FROM C_UnitPriceKindsToReports CUPKTRPT");
            sql.Append(" INNER JOIN M_ReportCategories MRPTC");
            sql.Append(" ON MRPTC.ReportCategoryCode = CUPKTRPT.ReportCategoryCode");
            sql.Append(" AND MRPTC.ReportRevision = CUPKTRPT.ReportRevision");
            sql.Append(" AND MRPTC.ReportMonth = CUPKTRPT.ReportMonth");
            sql.Append(" AND MRPTC.ReportYear = CUPKTRPT.ReportYear");
            // Sorting by the full unit price key before Priority keeps each key's rows contiguous
            // and in priority order, so a caller can group them in one pass.
            sql.Append(" ORDER BY CUPKTRPT.UnitPriceDistrictCode, CUPKTRPT.UnitPriceYear, CUPKTRPT.UnitPriceMonth, CUPKTRPT.UnitPriceRevision, CUPKTRPT.Priority");

            return Connection.Query<UnitPriceKindToReportDBEntity>(sql.ToString());
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="entity">UnitPriceKindToReportDBEntity</param>
        /// <returns>Execution result</returns>
        public int Insert(UnitPriceKindToReportDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            // VALUES lists no column names, so the nine values must follow the table's column
            // order exactly.
            sql.Append("INSERT INTO C_UnitPriceKindsToReports");
            sql.Append(" VALUES ");
            sql.Append("(@UnitPriceDistrictCode,");
            sql.Append(" @UnitPriceYear,");
            sql.Append(" @UnitPriceMonth,");
            sql.Append(" @UnitPriceRevision,");
            sql.Append(" @ReportYear,");
            sql.Append(" @ReportMonth,");
            sql.Append(" @ReportRevision,");
            sql.Append(" @ReportCategoryCode,");
            // Priority is taken as given; nothing here makes it unique within a unit price key.
            sql.Append(" @Priority)");

            var param = new
            {
                UnitPriceDistrictCode = entity.UnitPriceDistrictCode,
                UnitPriceYear = entity.UnitPriceYear,
                UnitPriceMonth = entity.UnitPriceMonth,
                UnitPriceRevision = entity.UnitPriceRevision,
                ReportYear = entity.ReportYear,
                ReportMonth = entity.ReportMonth,
                ReportRevision = entity.ReportRevision,
                ReportCategoryCode = entity.ReportCategoryCode,
                Priority = entity.Priority
            };

            // Dapper's Execute returns the number of inserted rows.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="unitPriceDistrictCode">Unit price district code</param>
        /// <param name="unitPriceYear">Unit price year</param>
        /// <param name="unitPriceMonth">Unit price month</param>
        /// <param name="unitPriceRevision">Unit price revision</param>
        /// <returns>Execution result</returns>
        public int Delete(
            string unitPriceDistrictCode,
            string unitPriceYear,
            string unitPriceMonth,
            short unitPriceRevision)
        {
            // Removes every report link of the unit price key; there is no narrower overload in
            // this class.
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM C_UnitPriceKindsToReports");
            sql.Append(" WHERE UnitPriceRevision = @UnitPriceRevision");
            sql.Append(" AND UnitPriceMonth = @UnitPriceMonth");
            sql.Append(" AND UnitPriceYear = @UnitPriceYear");
            sql.Append(" AND UnitPriceDistrictCode = @UnitPriceDistrictCode");

            var param = new
            {
                UnitPriceDistrictCode = unitPriceDistrictCode,
                UnitPriceYear = unitPriceYear,
                UnitPriceMonth = unitPriceMonth,
                UnitPriceRevision = unitPriceRevision
            };

            // Returns the deleted row count, which is 0 when the key has no report links.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
