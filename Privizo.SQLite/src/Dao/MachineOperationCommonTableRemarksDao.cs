/*
 * Handles the numbered remarks attached to a shared operation table. Select returns all remarks
 * for one CommonTableCode, sorted by CommonTableRemarksSequence. Insert writes a batch of remark
 * rows through DaoExtension.ExecuteAsync with this object's Transaction.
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
    public class MachineOperationCommonTableRemarksDao : BaseDao
    {
        public MachineOperationCommonTableRemarksDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationCommonTableRemarksDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction) { }

        /// <summary>
        /// An unknown code gives an empty sequence, not null.
        /// </summary>
        public IEnumerable<MachineOperationCommonTableRemarksDBEntity> Select(string commonTableCode)
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" CommonTableCode,");
            builder.Append(" CommonTableRemarksSequence,");
            builder.Append(" Remarks AS Remarks");
            builder.Append(" FROM M_MachineOperationCommonTableRemarks");
            builder.Append(" WHERE CommonTableCode = @CommonTableCode");
            // The sort returns remarks in their stored sequence order, for example sequence 1
            // before 2. Without it SQLite guarantees no order.
            builder.Append(" ORDER BY CommonTableRemarksSequence");

            var ps = new
            {
                CommonTableCode = commonTableCode,
            };

            return Connection.Query<MachineOperationCommonTableRemarksDBEntity>(
                builder.ToString(), ps, null, true);
        }

        public Task<int> Insert(IList<MachineOperationCommonTableRemarksDBEntity> entities, CancellationToken cancellationToken)
        {
            var builder = new StringBuilder();
            // There is no column list, so the three parameters bind to the table's columns by
            // position.
            builder.Append("INSERT INTO M_MachineOperationCommonTableRemarks");
            builder.Append(" VALUES(");
            builder.Append(" @CommonTableCode,");
            builder.Append(" @CommonTableRemarksSequence,");
            builder.Append(" @Remarks)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
