/*
 * Reads the C_LicensesToLicenseDistricts table, which maps a product key to a license district
 * code. Only reading is offered here, through the base class connection.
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
    public class LicenseToLicenseDistrictDao : BaseDao
    {
        public LicenseToLicenseDistrictDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Returns all mappings unfiltered and unordered, as a fully built list typed as
        /// IEnumerable.
        /// </summary>
        public IEnumerable<LicenseToLicenseDistrictDBEntity> Select()
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.Append(" CLTLD.ProductKey AS ProductKey,");
            builder.Append(" CLTLD.LicenseDistrictCode AS LicenseDistrictCode");
            builder.Append(" FROM C_LicensesToLicenseDistricts CLTLD");

            return Connection.Query<LicenseToLicenseDistrictDBEntity>(builder.ToString()).ToList();
        }
    }
}
