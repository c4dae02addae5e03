/*
 * Loads and stores the cells of the shared operation tables in M_MachineOperationCommonTableCells,
 * each cell holding a table code, a cell key, a type and a value. Select reads the whole table at
 * once. Insert hands a batch of entities to DaoExtension.ExecuteAsync together with this object's
 * Transaction.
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
    public class MachineOperationCommonTableCellDao : BaseDao
    {
        public MachineOperationCommonTableCellDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationCommonTableCellDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction) { }

        /// <summary>
        /// There is no WHERE or ORDER BY, so every cell of every common table is returned in
        /// whatever order SQLite yields. A caller that needs one table must filter by
        /// CommonTableCode itself.
        /// </summary>
        public IEnumerable<MachineOperationCommonTableCellDBEntity> Select()
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" CommonTableCode,");
            builder.Append(" CommonTableCell,");
            builder.Append(" CommonTableCellType,");
            builder.Append(" CommonTableCellValue");
            builder.Append(" FROM M_MachineOperationCommonTableCells");

            return Connection.Query<MachineOperationCommonTableCellDBEntity>(builder.ToString(), param: null, transaction: null, buffered: true);
        }

        public Task<int> Insert(IList<MachineOperationCommonTableCellDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            // VALUES without a column list binds by position, so the four parameters must follow
            // the table's column order.
            builder.Append("INSERT INTO M_MachineOperationCommonTableCells");
            builder.Append(" VALUES(");
            builder.Append(" @CommonTableCode,");
            builder.Append(" @CommonTableCell,");
            builder.Append(" @CommonTableCellType,");
            builder.Append(" @CommonTableCellValue)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
