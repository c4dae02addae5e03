/*
 * Reads and writes the supplied-goods selections of a machine operation, each row pairing a
 * constitution sequence with an expense-kind aggregate code and a selection formula. Select
 * filters M_MachineOperationSuppliedGoodsSelections by operation code through the MMOSGS alias,
 * and Insert writes a list through DaoExtension.ExecuteAsync within the DAO's transaction.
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
    public class MachineOperationSuppliedGoodsSelectionDao : BaseDao
    {
        public MachineOperationSuppliedGoodsSelectionDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationSuppliedGoodsSelectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Rows come back in no guaranteed order because no ORDER BY is given; an operation without
        /// supplied-goods selections yields an empty sequence.
        /// </summary>
        public IEnumerable<MachineOperationSuppliedGoodsSelectionDBEntity> Select(string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MMOSGS.MachineOperationCode,");
            sql.Append(" MMOSGS.ConstitutionSequence,");
            sql.Append(" MMOSGS.ExpenseKindAggregateCode,");
            sql.Append(" MMOSGS.SelectionFormula");
            sql.Append(" FROM M_MachineOperationSuppliedGoodsSelections MMOSGS");
            sql.Append(" WHERE MMOSGS.MachineOperationCode = @MachineOperationCode");
            var param = new { MachineOperationCode = machineOperationCode };
            return Connection.Query<MachineOperationSuppliedGoodsSelectionDBEntity>(sql.ToString(), param);
        }

        public Task<int> Insert(IList<MachineOperationSuppliedGoodsSelectionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationSuppliedGoodsSelections");
            // Four positional parameters, which must keep the table's column order; a mismatch in
            // column count makes the insert fail.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @SelectionFormula)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
