/*
 * Reads and bulk-inserts the selectable choices for each correction code, each with a sequence,
 * stored value, display text, icon file name and display order. SelectList sorts every choice of
 * every code by display order, and Insert writes a batch inside the constructor's transaction.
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

    public class CorrectionSelectionValueDao : BaseDao
    {
        public CorrectionSelectionValueDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionSelectionValueDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<CorrectionSelectionValueDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MCSV.CorrectionCode AS CorrectionCode,");
            sb.Append(" MCSV.SelectionSequence AS SelectionSequence,");
            sb.Append(" MCSV.SelectionValue AS SelectionValue,");
            sb.Append(" MCSV.SelectionDisplayValue AS SelectionDisplayValue,");
            sb.Append(" MCSV.SelectionIconFileName AS SelectionIconFileName,");
            sb.Append(" MCSV.DisplayOrder AS DisplayOrder");
            sb.Append(" FROM M_CorrectionSelectionValues MCSV");
            // The sort spans all codes at once, so choices of different codes interleave. Equal
            // DisplayOrder values have no fixed order.
            sb.Append(" ORDER BY MCSV.DisplayOrder");
            return this.Connection.Query<CorrectionSelectionValueDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<CorrectionSelectionValueDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_CorrectionSelectionValues");
            // Parameters are bound by name from each entity's properties but placed by position
            // into the table's columns.
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @SelectionSequence,");
            sb.Append(" @SelectionValue,");
            sb.Append(" @SelectionDisplayValue,");
            sb.Append(" @SelectionIconFileName,");
            sb.Append(" @DisplayOrder)");
            // Each element becomes one INSERT. If one fails partway, the earlier rows stay in
            // place unless the caller rolls back the transaction.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
