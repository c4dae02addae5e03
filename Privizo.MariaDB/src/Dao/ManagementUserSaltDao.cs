/*
 * Fetches the enabled salt and iteration count from M_ManagementUserSalts for one management user.
 * The row is keyed by the integer ManagementUserCode, a column that M_ManagementUsers rows also
 * carry.
 */
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class ManagementUserSaltDao : BaseDao
    {
        public ManagementUserSaltDao(MySqlConnection connection) : base(connection)
        {
        }

        public ManagementUserSaltDBEntity Select(int managementUserCode)
        {
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MMUS.ManagementUserCode AS ManagementUserCode,");
            sql.Append(" MMUS.Salt AS Salt,");
            sql.Append(" MMUS.Iteration AS Iteration,");
            sql.Append(" MMUS.Enabled AS Enabled,");
            sql.Append(" MMUS.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MMUS.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ManagementUserSalts MMUS");
            sql.Append(" WHERE MMUS.Enabled = True");
            sql.Append(" AND MMUS.ManagementUserCode = @ManagementUserCode");

            var entities = Connection.Query<ManagementUserSaltDBEntity>(sql.ToString(), new { ManagementUserCode = managementUserCode }).ToList();
            // Null comes back when the user has no enabled salt row and also when several enabled
            // rows match; only a single match is returned.
            return (entities.Count == 1) ? entities[0] : null;
        }
    }
}
