/*
 * Bulk-inserts machine loss rows into M_MachineLosses. Insert passes the whole list to Dapper,
 * which runs the statement once per entity with the Transaction from BaseDao and returns the total
 * affected row count as a task.
 */
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public class MachineLossDao : BaseDao
    {
        public MachineLossDao(SQLiteConnection connection) : base(connection)
        {
        }

        public MachineLossDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        public Task<int> Insert(IList<MachineLossDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineLosses");
            // With no column list, the values bind in table column order: code, name, standard
            // name, display order.
            sql.Append(" VALUES(");
            sql.Append(" @MachineLossCode,");
            sql.Append(" @MachineLossName,");
            sql.Append(" @MachineLossStandardName,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
