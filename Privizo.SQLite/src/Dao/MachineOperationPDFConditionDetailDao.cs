/*
 * Handles the detail rows of a machine operation's PDF conditions, each with a condition sequence,
 * a condition code, a condition item code and a title pattern in ConditionTitleRegex. Select
 * returns one operation's rows in sequence order, and Insert writes a list through
 * DaoExtension.ExecuteAsync inside the DAO's transaction.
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
    public class MachineOperationPDFConditionDetailDao : BaseDao
    {
        public MachineOperationPDFConditionDetailDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationPDFConditionDetailDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// An unknown operation code gives an empty sequence rather than null.
        /// </summary>
        public IEnumerable<MachineOperationPDFConditionDetailDBEntity> Select(string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MachineOperationCode,");
            sql.Append(" ConditionSequence,");
            sql.Append(" ConditionCode,");
            sql.Append(" ConditionItemCode,");
            sql.Append(" ConditionTitleRegex");
            sql.Append(" FROM M_MachineOperationPDFConditionDetails");
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            // Ordering by ConditionSequence gives callers a stable sequence order, whereas most
            // reads in these DAOs come back unordered.
            sql.Append(" ORDER BY ConditionSequence");
            var param = new { MachineOperationCode = machineOperationCode };
            return Connection.Query<MachineOperationPDFConditionDetailDBEntity>(sql.ToString(), param);
        }

        public Task<int> Insert(IList<MachineOperationPDFConditionDetailDBEntity> entites, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationPDFConditionDetails");
            // Positional VALUES with five parameters, which must keep the table's column order.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConditionSequence,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @ConditionTitleRegex)");
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entites, Transaction, cancellationToken);
        }
    }
}
