/*
 * Reads and bulk-inserts the constant values tied to each correction code, on a SQLite connection
 * supplied by the caller. SelectList loads every row, and Insert writes a batch through the
 * transaction given to the two-argument constructor.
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

    public class CorrectionConstantValueDao : BaseDao
    {
        public CorrectionConstantValueDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionConstantValueDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<CorrectionConstantValueDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MCCV.CorrectionCode AS CorrectionCode,");
            sb.Append(" MCCV.ConstantValue AS ConstantValue");
            sb.Append(" FROM M_CorrectionConstantValues MCCV");
            // With no WHERE or ORDER BY, every row comes back in whatever order SQLite yields. The
            // aliases equal the entity's property names, which is how Dapper maps the columns.
            return this.Connection.Query<CorrectionConstantValueDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<CorrectionConstantValueDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_CorrectionConstantValues");
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @ConstantValue)");
            // Dapper runs the insert once per list element and sums the affected rows, so an empty
            // list yields 0.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
