/*
 * Reads and writes the numbered remarks lines of a machine operation in M_MachineOperationRemarks.
 * Select returns one operation's remarks sorted by MachineOperationRemarksSequence, and Insert
 * writes a list of them through DaoExtension.ExecuteAsync within the DAO's transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Data.SQLite;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationRemarksDao : BaseDao
    {
        public MachineOperationRemarksDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        public IEnumerable<MachineOperationRemarksDBEntity> Select(string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MachineOperationCode,");
            sql.Append(" MachineOperationRemarksSequence,");
            // The alias keeps the result column named Remarks, so Dapper maps it onto the entity's
            // Remarks property.
            sql.Append(" Remarks AS Remarks");
            sql.Append(" FROM M_MachineOperationRemarks");
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            // Sorting by the sequence column returns the remarks in their numbered order; if the
            // code has no rows, the result is empty.
            sql.Append(" ORDER BY MachineOperationRemarksSequence");
            var param = new { MachineOperationCode = machineOperationCode };
            return Connection.Query<MachineOperationRemarksDBEntity>(sql.ToString(), param);
        }

        public Task<int> Insert(IList<MachineOperationRemarksDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationRemarks");
            // Three positional parameters, in the table's column order.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @MachineOperationRemarksSequence,");
            sql.Append(" @Remarks)");
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
