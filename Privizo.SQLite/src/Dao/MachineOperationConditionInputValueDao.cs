/*
 * Inserts the input formulas of condition nodes, namely a default value formula, a placeholder
 * formula and an input check formula, keyed by MachineOperationCode, ConditionCode and Node. The
 * condition extension queries join these rows on those same three columns to fill their formula
 * fields.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationConditionInputValueDao : BaseDao
    {
        public MachineOperationConditionInputValueDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationConditionInputValueDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction) { }

        /// <summary>
        /// Insert is the only operation here; the formulas are read back only through the extension
        /// queries' joins.
        /// </summary>
        public Task<int> Insert(IList<MachineOperationConditionInputValueDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            // Positional VALUES: the three key parameters come first, then the three formulas, in
            // the table's column order.
            builder.Append("INSERT INTO M_MachineOperationConditionInputValues");
            builder.Append(" VALUES(");
            builder.Append(" @MachineOperationCode,");
            builder.Append(" @ConditionCode,");
            builder.Append(" @Node,");
            builder.Append(" @DefaultInputValueFormula,");
            builder.Append(" @PlaceHolderValueFormula,");
            builder.Append(" @InputCheckFormula)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
