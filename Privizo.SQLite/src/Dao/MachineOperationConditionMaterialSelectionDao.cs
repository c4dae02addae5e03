/*
 * Reads and bulk-inserts the material-selection rows attached to a machine operation in
 * M_MachineOperationConditionMaterialSelections. SelectAll filters by operation code with a Dapper
 * query, whose columns map onto MachineOperationConditionMaterialSelectionDBEntity properties by
 * name. Insert builds a positional VALUES statement and passes the whole list, together with the
 * DAO's transaction and the cancellation token, to DaoExtension.ExecuteAsync.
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
using NLog.Layouts;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationConditionMaterialSelectionDao : BaseDao
    {
        public MachineOperationConditionMaterialSelectionDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationConditionMaterialSelectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Returns every row for the given operation code, in no guaranteed order because the query
        /// has no ORDER BY; an unknown code yields an empty sequence rather than null.
        /// </summary>
        public IEnumerable<MachineOperationConditionMaterialSelectionDBEntity> SelectAll(string machineOperationCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MachineOperationCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" ConditionItemCode,");
            sql.Append(" BasicUnitPriceCode,");
            sql.Append(" RecommendFormula,");
            sql.Append(" Remarks,");
            sql.Append(" DisplayOrder");
            sql.Append(" FROM M_MachineOperationConditionMaterialSelections");
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            var param = new { MachineOperationCode = machineOperationCode };
            return Connection.Query<MachineOperationConditionMaterialSelectionDBEntity>(sql.ToString(), param);
        }

        public Task<int> Insert(IList<MachineOperationConditionMaterialSelectionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationConditionMaterialSelections");
            // A VALUES clause with no column list binds by position, so these seven parameters
            // must stay in the table's column order; adding or reordering a table column means
            // changing this list to match.
            sql.Append(" VALUES(");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @RecommendFormula,");
            sql.Append(" @Remarks,");
            sql.Append(" @DisplayOrder)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
