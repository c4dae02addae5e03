/*
 * Looks up one enabled management user in M_ManagementUsers by login id and returns the user's
 * code, name, stored hashed password and audit columns.
 */
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class ManagementUserDao : BaseDao
    {
        public ManagementUserDao(MySqlConnection connection) : base(connection)
        {
        }

        public ManagementUserDBEntity Select(string managementUserId)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MMU.ManagementUserCode AS ManagementUserCode,");
            sql.Append(" MMU.ManagementUserId AS ManagementUserId,");
            sql.Append(" MMU.ManagementUserName AS ManagementUserName,");
            sql.Append(" MMU.HashedPassword AS HashedPassword,");
            sql.Append(" MMU.Enabled AS Enabled,");
            sql.Append(" MMU.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MMU.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ManagementUsers MMU");
            sql.Append(" WHERE MMU.Enabled = True");
            sql.Append(" AND MMU.ManagementUserId = @ManagementUserId");

            var entities = Connection.Query<ManagementUserDBEntity>(sql.ToString(), new { ManagementUserId = managementUserId }).ToList();
            // A row is returned only when exactly one enabled row matches. No match and several
            // matches both yield null, so callers must treat null as no usable account.
            return (entities.Count == 1) ? entities[0] : null;
        }
    }
}
