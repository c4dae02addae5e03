/*
 * Stores and fetches the PDF condition header of a machine operation, which holds only the
 * operation code and an update date. Select returns a single entity or null, and Insert writes a
 * list of headers through DaoExtension.ExecuteAsync under the DAO's transaction.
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
    public class MachineOperationPDFConditionDao : BaseDao
    {
        public MachineOperationPDFConditionDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationPDFConditionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        public MachineOperationPDFConditionDBEntity Select(string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MachineOperationCode,");
            sql.Append(" UpdateDate");
            sql.Append(" FROM M_MachineOperationPDFConditions");
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            var param = new { MachineOperationCode = machineOperationCode };
            // FirstOrDefault gives null when the code has no row. If several rows exist, it takes
            // the first one returned, and without ORDER BY that is not a defined choice.
            return Connection.Query<MachineOperationPDFConditionDBEntity>(sql.ToString(), param).FirstOrDefault();
        }

        public Task<int> Insert(IList<MachineOperationPDFConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationPDFConditions");
            // Two positional parameters, matching the table's two columns in order.
            sql.Append(" VALUES( ");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @UpdateDate)");
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
