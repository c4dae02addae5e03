/*
 * Adds a helper that sets the session's database character set to sjis, inside the given
 * transaction if there is one; MySQL's LOAD DATA reads input in that character set when no
 * CHARACTER SET clause is given.
 */
using Dapper;
using MySql.Data.MySqlClient;
using System.Text;

namespace Privizo.MariaDB.Dao.Bases
{
    public abstract class LoadBaseDao : BaseDao
    {
        public LoadBaseDao(MySqlConnection connection) : base(connection) { }
        public LoadBaseDao(MySqlConnection connection, MySqlTransaction transaction) : base(connection, transaction) { }

        protected int SetCharacterSetDatabase()
        {
            var sb = new StringBuilder();
            sb.Append("SET CHARACTER_SET_DATABASE = sjis");
            return Connection.Execute(sb.ToString(), transaction: Transaction);
        }
    }
}
