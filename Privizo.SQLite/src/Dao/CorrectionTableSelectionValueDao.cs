/*
 * Reads and bulk-inserts the cells of table-style selections for correction codes, each cell
 * holding a type, a value and an icon file name. SelectList returns all cells sorted by cell, and
 * Insert writes a batch within the constructor's transaction.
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

    public class CorrectionTableSelectionValueDao : BaseDao
    {
        public CorrectionTableSelectionValueDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionTableSelectionValueDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<CorrectionTableSelectionValueDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MCTSV.CorrectionCode AS CorrectionCode,");
            sb.Append(" MCTSV.Cell AS Cell,");
            sb.Append(" MCTSV.CellType AS CellType,");
            sb.Append(" MCTSV.CellValue AS CellValue,");
            sb.Append(" MCTSV.CellIconFileName AS CellIconFileName");
            sb.Append(" FROM M_CorrectionTableSelectionValues MCTSV");
            // Sorting is by Cell alone across every code, so rows sharing a Cell value but
            // belonging to different codes sit side by side in no fixed order.
            sb.Append(" ORDER BY MCTSV.Cell");
            return this.Connection.Query<CorrectionTableSelectionValueDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<CorrectionTableSelectionValueDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            // The table's column order must match CorrectionCode, Cell, CellType, CellValue,
            // CellIconFileName as bound below.
            sb.Append("INSERT INTO M_CorrectionTableSelectionValues");
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @Cell,");
            sb.Append(" @CellType,");
            sb.Append(" @CellValue,");
            sb.Append(" @CellIconFileName)");
            // The task completes with the number of rows inserted, one per element.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
