/*
 * Reads and writes the header rows of the shared operation tables: code, number, title and display
 * order. Select fetches one header by CommonTableCode, the same key under which the cell and
 * remark DAOs store that table's contents. Insert adds a batch under this object's Transaction.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Dapper;

using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationCommonTableDao : BaseDao
    {
        public MachineOperationCommonTableDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationCommonTableDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction) { }

        /// <summary>
        /// ToList materialises the rows once, so the count and the index below both act on the same
        /// list.
        /// </summary>
        public MachineOperationCommonTableDBEntity Select(string commonTableCode)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" CommonTableCode,");
            builder.Append(" CommonTableNumber,");
            builder.Append(" CommonTableTitle,");
            builder.Append(" DisplayOrder");
            builder.Append(" FROM M_MachineOperationCommonTables");
            builder.Append(" WHERE CommonTableCode = @CommonTableCode");

            var ps = new
            {
                CommonTableCode = commonTableCode,
            };

            var result = Connection.Query<MachineOperationCommonTableDBEntity>(
                builder.ToString(), ps, null, true)
                .ToList();

            // Returns null unless exactly one row matched. A code with no header and a code with
            // two headers both yield null.
            return result.Count == 1 ? result[0] : null;
        }

        public Task<int> Insert(IList<MachineOperationCommonTableDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            // Positional VALUES: the four parameters must match the table's column order.
            builder.Append("INSERT INTO M_MachineOperationCommonTables");
            builder.Append(" VALUES(");
            builder.Append(" @CommonTableCode,");
            builder.Append(" @CommonTableNumber,");
            builder.Append(" @CommonTableTitle,");
            builder.Append(" @DisplayOrder)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
