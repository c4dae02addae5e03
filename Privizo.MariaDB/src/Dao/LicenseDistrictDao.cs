/*
 * Maintains the M_LicenseDistricts table. Select lists every district by display order, Insert
 * adds one district and places it last, and Delete empties the table. Calling Delete and then
 * Insert once per district rebuilds the list with display orders 1, 2, 3 and so on, in insertion
 * order. All statements run through Dapper on the base class connection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public class LicenseDistrictDao : BaseDao
    {
        public LicenseDistrictDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Returns all districts, disabled ones included, as a fully built list typed as
        /// IEnumerable. An empty table gives an empty sequence.
        /// </summary>
        public IEnumerable<LicenseDistrictDBEntity> Select()
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.Append(" MLD.LicenseDistrictCode AS LicenseDistrictCode,");
            builder.Append(" MLD.LicenseDistrictName AS LicenseDistrictName,");
            builder.Append(" MLD.ProjectKindCode AS ProjectKindCode,");
            builder.Append(" MLD.DisplayOrder AS DisplayOrder,");
            builder.Append(" MLD.Enabled AS Enabled,");
            builder.Append(" MLD.UpdateUserCode AS UpdateUserCode,");
            builder.Append(" MLD.UpdateTimestamp AS UpdateTimestamp");
            builder.Append(" FROM M_LicenseDistricts MLD");
            builder.Append(" ORDER BY MLD.DisplayOrder");

            return Connection.Query<LicenseDistrictDBEntity>(builder.ToString()).ToList();
        }

        /// <summary>
        /// DisplayOrder is not a parameter; the subquery computes it as one past the current
        /// highest value, or 1 on an empty table, so orders 1 to 4 give 5. The values follow the
        /// table's column order because no column list is named.
        /// </summary>
        public int Insert(LicenseDistrictDBEntity entity)
        {
            var builder = new StringBuilder();

            builder.Append("INSERT INTO M_LicenseDistricts");
            builder.Append(" VALUES(");
            builder.Append(" @LicenseDistrictCode,");
            builder.Append(" @LicenseDistrictName,");
            builder.Append(" @ProjectKindCode,");
            builder.Append(" (SELECT");
            builder.Append(" COALESCE(MAX(MLD.DisplayOrder) + 1, 1) AS DisplayOrder");
            builder.Append(" FROM M_LicenseDistricts MLD),");
            builder.Append(" @Enabled,");
            builder.Append(" @UpdateUserCode,");
            builder.Append(" @UpdateTimestamp)");

            var para = new
            {
                LicenseDistrictCode = entity.LicenseDistrictCode,
                LicenseDistrictName = entity.LicenseDistrictName,
                ProjectKindCode = entity.ProjectKindCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };

            return Connection.Execute(builder.ToString(), para);
        }

        /// <summary>
        /// Removes every row, since there is no WHERE clause, and returns how many rows were
        /// removed.
        /// </summary>
        public int Delete()
        {
            var builder = new StringBuilder();

            builder.Append("DELETE FROM M_LicenseDistricts");

            return Connection.Execute(builder.ToString());
        }
    }
}
