/*
 * Reads the product key and remarks of every LicenseUsers row whose LicenseKind is 1 and Enabled
 * is 1, and maps the columns to entity properties by name; the filter takes no parameters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities.Extensions;

namespace Privizo.MariaDB.Dao.Extensions
{
    public sealed class LicenseUserRemarksDao : BaseDao
    {
        public LicenseUserRemarksDao(MySqlConnection connection) : base(connection) { }

        public IEnumerable<LicenseUserRemarksDBEntity> Select()
        {
            var sb = new StringBuilder();
            //値取得
            sb.Append("SELECT");
            sb.Append(" ProductKey,");
            sb.Append(" Remarks");
            sb.Append(" FROM LicenseUsers");
            //固定条件取得
            sb.Append(" WHERE LicenseKind = 1");
            sb.Append(" AND Enabled = 1");

            // ToArray reads every row into memory before the method returns.
            return Connection.Query<LicenseUserRemarksDBEntity>(sb.ToString()).ToArray();
        }
    }
}
