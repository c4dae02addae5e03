/*
 * Reads and writes the links between machine operations and expense-kind aggregates in
 * C_MachineOperationsToExpenseKindAggregates. Reading and writing use different entity types.
 * SelectList maps two columns onto ExpenseKindAggregateSettingDBEntity, while Insert takes
 * MachineOperationToExpenseKindAggregateDBEntity rows and writes them through
 * DaoExtension.ExecuteAsync within the DAO's transaction.
 */
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Data.SQLite;
using Dapper;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationToExpenseKindAggregateDao : BaseDao
    {
        public MachineOperationToExpenseKindAggregateDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationToExpenseKindAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Only the aggregate code and DefaultSetting are selected, so the returned entities carry
        /// no operation code; callers must keep track of which operation they asked for.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectList(string machineOperationCode)
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" CMOTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            query.Append(" CMOTEKA.DefaultSetting AS DefaultSetting");
            query.Append(" FROM C_MachineOperationsToExpenseKindAggregates CMOTEKA");
            query.Append(" WHERE CMOTEKA.MachineOperationCode = @MachineOperationCode");
            var param = new { MachineOperationCode = machineOperationCode };
            return Connection.Query<ExpenseKindAggregateSettingDBEntity>(query.ToString(), param);
        }

        public Task<int> Insert(IList<MachineOperationToExpenseKindAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO C_MachineOperationsToExpenseKindAggregates");
            // Three positional parameters, which must follow the table's column order.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ExpenseKindAggregateCode,");
            sql.Append(" @DefaultSetting)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
