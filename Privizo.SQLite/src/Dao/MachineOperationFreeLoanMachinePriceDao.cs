/*
 * Reads and writes free-loan machine price rows for a machine operation. Each row is tied to a
 * constitution sequence and an expense-kind aggregate code, and also holds a selection formula, an
 * input type, a formula and a rounding formula. Select reads the rows by operation code through
 * the MMOFLMP table alias. Insert writes a list through DaoExtension.ExecuteAsync inside the DAO's
 * transaction.
 */
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Data.SQLite;
using Privizo.SQLite.Dao.Bases;
using Dapper;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationFreeLoanMachinePriceDao : BaseDao
    {
        public MachineOperationFreeLoanMachinePriceDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationFreeLoanMachinePriceDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Every price row of the operation is returned, unordered because there is no ORDER BY; an
        /// unknown operation code yields an empty sequence.
        /// </summary>
        public IEnumerable<MachineOperationFreeLoanMachinePriceDBEntity> Select(string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MMOFLMP.MachineOperationCode,");
            sql.Append(" MMOFLMP.ConstitutionSequence,");
            sql.Append(" MMOFLMP.ExpenseKindAggregateCode,");
            sql.Append(" MMOFLMP.SelectionFormula,");
            sql.Append(" MMOFLMP.InputType,");
            sql.Append(" MMOFLMP.Formula,");
            sql.Append(" MMOFLMP.RoundFormula");
            sql.Append(" FROM M_MachineOperationFreeLoanMachinePrices MMOFLMP");
            sql.Append(" WHERE MMOFLMP.MachineOperationCode = @MachineOperationCode");
            var param = new { MachineOperationCode = machineOperationCode };
            return Connection.Query<MachineOperationFreeLoanMachinePriceDBEntity>(sql.ToString(), param);
        }

        public Task<int> Insert(IList<MachineOperationFreeLoanMachinePriceDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationFreeLoanMachinePrices");
            // Seven positional parameters, which must follow the table's column order because no
            // column list is given.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @SelectionFormula,");
            sql.Append(" @InputType,");
            sql.Append(" @Formula,");
            sql.Append(" @RoundFormula)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
