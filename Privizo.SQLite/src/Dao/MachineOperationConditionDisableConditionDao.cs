/*
 * Stores the disabling conditions of a machine operation. Each is a numbered entry holding a
 * formula plus the condition code and item code it refers to. Select returns one operation's
 * entries in sequence order. Insert writes a batch through DaoExtension.ExecuteAsync with this
 * object's Transaction.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationConditionDisableConditionDao : BaseDao
    {
        public MachineOperationConditionDisableConditionDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationConditionDisableConditionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction) { }

        /// <summary>
        /// An operation with no disabling conditions yields an empty sequence rather than null.
        /// </summary>
        public IEnumerable<MachineOperationConditionDisableConditionDBEntity> Select(string machineOperationCode)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MMOCDC.MachineOperationCode,");
            builder.Append(" MMOCDC.DisableConditionSequence,");
            builder.Append(" MMOCDC.DisableConditionFormula,");
            builder.Append(" MMOCDC.DisableConditionCode,");
            builder.Append(" MMOCDC.DisableConditionItemCode");
            builder.Append(" FROM M_MachineOperationConditionDisableConditions MMOCDC");
            builder.Append(" WHERE MMOCDC.MachineOperationCode = @MachineOperationCode");
            // Ordering by DisableConditionSequence returns entries in their numbered order, so a
            // caller walking the result sees sequence 1 before 2 whatever the storage order.
            builder.Append(" ORDER BY MMOCDC.DisableConditionSequence");

            var ps = new
            {
                MachineOperationCode = machineOperationCode,
            };

            return Connection.Query<MachineOperationConditionDisableConditionDBEntity>(
                builder.ToString(), ps, null, true);
        }

        public Task<int> Insert(IList<MachineOperationConditionDisableConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            // The five parameters fill the columns by position, so their order must follow the
            // table definition.
            builder.Append("INSERT INTO M_MachineOperationConditionDisableConditions");
            builder.Append(" VALUES(");
            builder.Append(" @MachineOperationCode,");
            builder.Append(" @DisableConditionSequence,");
            builder.Append(" @DisableConditionFormula,");
            builder.Append(" @DisableConditionCode,");
            builder.Append(" @DisableConditionItemCode)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
