/*
 * Reads and bulk-inserts the target basic unit price types for each correction code, numbered by a
 * sequence. Unlike the other DAOs here, its read method is named Select, uses unaliased column
 * names and returns an array. The insert follows the same batch pattern within the constructor's
 * transaction.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public sealed class CorrectionTargetBasicUnitPriceTypeDao : BaseDao
    {
        public CorrectionTargetBasicUnitPriceTypeDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public CorrectionTargetBasicUnitPriceTypeDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<CorrectionTargetBasicUnitPriceTypeDBEntity> Select()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" CorrectionCode,");
            sb.Append(" TargetBasicUnitPriceTypeSequence,");
            sb.Append(" TargetBasicUnitPriceType");
            sb.Append(" FROM M_CorrectionTargetBasicUnitPriceTypes");
            // The column names already equal the entity property names, so Dapper maps them
            // without aliases. ToArray returns the rows as an array, and with no ORDER BY the
            // sequence order is not guaranteed.
            return this.Connection.Query<CorrectionTargetBasicUnitPriceTypeDBEntity>(sb.ToString()).ToArray();
        }

        public Task<int> Insert(
            IList<CorrectionTargetBasicUnitPriceTypeDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_CorrectionTargetBasicUnitPriceTypes");
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @TargetBasicUnitPriceTypeSequence,");
            sb.Append(" @TargetBasicUnitPriceType)");
            // Dapper issues one INSERT per element, and the task's result is the sum of those
            // counts.
            return this.Connection.ExecuteAsync(sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
