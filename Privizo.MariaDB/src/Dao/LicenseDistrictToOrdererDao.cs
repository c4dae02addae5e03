/*
 * Maintains the C_LicenseDistrictsToOrderers link table, which pairs a license district code with
 * an orderer code. Select reads all pairs, Insert adds one pair, and Delete clears the whole
 * table, so the links are replaced as a set rather than edited one by one. All statements run
 * through Dapper on the base class connection.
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
    public class LicenseDistrictToOrdererDao : BaseDao
    {
        public LicenseDistrictToOrdererDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Returns every pair with no ORDER BY, so callers receive them in no set order; the list
        /// is typed as IEnumerable.
        /// </summary>
        public IEnumerable<LicenseDistrictToOrdererDBEntity> Select()
        {
            var builder = new StringBuilder();

            builder.Append("SELECT");
            builder.Append(" CLDTO.LicenseDistrictCode AS LicenseDistrictCode,");
            builder.Append(" CLDTO.OrdererCode AS OrdererCode");
            builder.Append(" FROM C_LicenseDistrictsToOrderers CLDTO");

            return Connection.Query<LicenseDistrictToOrdererDBEntity>(builder.ToString()).ToList();
        }

        /// <summary>
        /// Adds one pair with no column list, so district code must come first and orderer code
        /// second.
        /// </summary>
        public int Insert(LicenseDistrictToOrdererDBEntity entity)
        {
            var builder = new StringBuilder();

            builder.Append("INSERT INTO C_LicenseDistrictsToOrderers");
            builder.Append(" VALUES(");
            builder.Append(" @LicenseDistrictCode,");
            builder.Append(" @OrdererCode)");

            var para = new
            {
                LicenseDistrictCode = entity.LicenseDistrictCode,
                OrdererCode = entity.OrdererCode,
            };

            return Connection.Execute(builder.ToString(), para);
        }

        /// <summary>
        /// Deletes every link, since there is no WHERE clause, and returns the number removed.
        /// </summary>
        public int Delete()
        {
            var builder = new StringBuilder();

            builder.Append("DELETE FROM C_LicenseDistrictsToOrderers");

            return Connection.Execute(builder.ToString());
        }
    }
}
