/*
 * Keeps the price deployments of a machine operation. Each row names a target price table and its
 * type, a target condition and item, and a priced line with name, standard name, unit, quantity
 * and unit price. Select returns every deployment for one MachineOperationCode. Insert stores a
 * batch through DaoExtension.ExecuteAsync under this object's Transaction.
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
    public class MachineOperationConditionDeploymentDao : BaseDao
    {
        public MachineOperationConditionDeploymentDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationConditionDeploymentDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction) { }

        /// <summary>
        /// The twelve columns are selected without aliases, and Dapper maps them onto entity
        /// properties by column name. A renamed column or property leaves that property at its
        /// default instead of raising an error.
        /// </summary>
        public IEnumerable<MachineOperationConditionDeploymentDBEntity> Select(string machineOperationCode)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" MOCD.MachineOperationCode,");
            builder.Append(" MOCD.TargetPriceTableCode,");
            builder.Append(" MOCD.TargetPriceTableType,");
            builder.Append(" MOCD.TargetConditionCode,");
            builder.Append(" MOCD.TargetConditionItemCode,");
            builder.Append(" MOCD.TextInputValue,");
            builder.Append(" MOCD.BasicUnitPriceCode,");
            builder.Append(" MOCD.Name,");
            builder.Append(" MOCD.StandardName,");
            builder.Append(" MOCD.Unit,");
            builder.Append(" MOCD.Quantity,");
            builder.Append(" MOCD.UnitPrice");
            builder.Append(" FROM M_MachineOperationConditionDeployments MOCD");
            // There is no ORDER BY, so rows come back in no guaranteed order and callers must not
            // rely on position. An unknown code yields an empty sequence.
            builder.Append(" WHERE MOCD.MachineOperationCode = @MachineOperationCode");

            var ps = new
            {
                MachineOperationCode = machineOperationCode,
            };

            return Connection.Query<MachineOperationConditionDeploymentDBEntity>(
                builder.ToString(), ps, null, true);
        }

        /// <summary>
        /// The list is passed unchanged to DaoExtension.ExecuteAsync.
        /// </summary>
        public Task<int> Insert(IList<MachineOperationConditionDeploymentDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_MachineOperationConditionDeployments");
            // Positional VALUES: the twelve parameters must follow the table's column order.
            builder.Append(" VALUES (");
            builder.Append(" @MachineOperationCode,");
            builder.Append(" @TargetPriceTableCode,");
            builder.Append(" @TargetPriceTableType,");
            builder.Append(" @TargetConditionCode,");
            builder.Append(" @TargetConditionItemCode,");
            builder.Append(" @TextInputValue,");
            builder.Append(" @BasicUnitPriceCode,");
            builder.Append(" @Name,");
            builder.Append(" @StandardName,");
            builder.Append(" @Unit,");
            builder.Append(" @Quantity,");
            builder.Append(" @UnitPrice)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
