/*
 * Bulk-inserts condition selection values for machine operations into
 * M_MachineOperationConditionSelectionValues. There is no read method, and the only constructor
 * takes a transaction, which Insert passes on to DaoExtension.ExecuteAsync.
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
    public class MachineOperationConditionSelectionValueDao : BaseDao
    {
        public MachineOperationConditionSelectionValueDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        public Task<int> Insert(IList<MachineOperationConditionSelectionValueDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationConditionSelectionValues");
            // The four parameters bind by position to the table's columns, so their order must
            // match the table definition; the int from DaoExtension.ExecuteAsync is returned
            // unchanged.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @SelectionValue)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
