/*
 * Records which conditions of a machine operation are linked to another price table's condition.
 * Each row pairs a ConditionCode and ConditionItemCode with an inherited price table type and code
 * and the inherited condition and item codes. Select loads all pairs for one operation. Insert
 * stores a batch through DaoExtension.ExecuteAsync with this object's Transaction.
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
    public class MachineOperationConditionInheritedConditionDao : BaseDao
    {
        public MachineOperationConditionInheritedConditionDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationConditionInheritedConditionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction) { }

        /// <summary>
        /// The seven unaliased columns are mapped onto the entity by name. An unknown operation
        /// code gives an empty sequence rather than null.
        /// </summary>
        public IEnumerable<MachineOperationConditionInheritedConditionDBEntity> Select(string machineOperationCode)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MMOCIC.MachineOperationCode,");
            builder.Append(" MMOCIC.ConditionCode,");
            builder.Append(" MMOCIC.ConditionItemCode,");
            builder.Append(" MMOCIC.InheritedPriceTableType,");
            builder.Append(" MMOCIC.InheritedPriceTableCode,");
            builder.Append(" MMOCIC.InheritedConditionCode,");
            builder.Append(" MMOCIC.InheritedConditionItemCode");
            builder.Append(" FROM M_MachineOperationConditionInheritedConditions MMOCIC");
            // There is no ORDER BY, so pairs arrive in no guaranteed order. Finding the entry for
            // a given condition and item code means searching the whole result.
            builder.Append(" WHERE MMOCIC.MachineOperationCode = @MachineOperationCode");

            var ps = new
            {
                MachineOperationCode = machineOperationCode,
            };

            return Connection.Query<MachineOperationConditionInheritedConditionDBEntity>(
                builder.ToString(), ps, null, true);
        }

        public Task<int> Insert(IList<MachineOperationConditionInheritedConditionDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            // Positional VALUES: the seven parameters must follow the table's column order.
            builder.Append("INSERT INTO M_MachineOperationConditionInheritedConditions");
            builder.Append(" VALUES(");
            builder.Append(" @MachineOperationCode,");
            builder.Append(" @ConditionCode,");
            builder.Append(" @ConditionItemCode,");
            builder.Append(" @InheritedPriceTableType,");
            builder.Append(" @InheritedPriceTableCode,");
            builder.Append(" @InheritedConditionCode,");
            builder.Append(" @InheritedConditionItemCode)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
