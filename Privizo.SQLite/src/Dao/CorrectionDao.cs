/*
 * Reads and bulk-inserts the correction master rows, each holding a code, a priority and a display
 * order. The read sorts by display order, and the insert enlists in the transaction passed at
 * construction.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class CorrectionDao : BaseDao
    {
        public CorrectionDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<CorrectionDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MC.CorrectionCode AS CorrectionCode,");
            sb.Append(" MC.Priority AS Priority,");
            sb.Append(" MC.DisplayOrder AS DisplayOrder");
            sb.Append(" FROM M_Corrections MC");
            // Rows with equal DisplayOrder come back in no fixed order relative to each other.
            sb.Append(" ORDER BY MC.DisplayOrder");
            return this.Connection.Query<CorrectionDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<CorrectionDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_Corrections");
            // No column list is named, so the parameters below must follow the table's column
            // order exactly.
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @Priority,");
            sb.Append(" @DisplayOrder)");
            // The returned task must finish before the caller commits the transaction.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
