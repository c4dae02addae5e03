/*
 * Reads and bulk-inserts the default setting for each expense aggregation code. Reads map rows
 * into ExpenseKindAggregateSettingDBEntity, whereas Insert takes
 * DetailToExpenseKindAggregateDBEntity; both are filled by matching column and property names.
 */
namespace Privizo.SQLite.Dao
{
    using Dapper;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Threading;
    using System.Text;
    using System.Threading.Tasks;

    public class DetailToExpenseKindAggregateDao : BaseDao
    {
        public DetailToExpenseKindAggregateDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public DetailToExpenseKindAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectList()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" CDTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            sb.Append(" CDTEKA.DefaultSetting AS DefaultSetting");
            sb.Append(" FROM C_DetailsToExpenseKindAggregates CDTEKA");
            // Returns every row, unfiltered and unordered.
            return this.Connection.Query<ExpenseKindAggregateSettingDBEntity>(sb.ToString());
        }

        public Task<int> Insert(
            IList<DetailToExpenseKindAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO C_DetailsToExpenseKindAggregates");
            sb.Append(" VALUES(");
            sb.Append(" @ExpenseKindAggregateCode,");
            // There are two positional values: the code first, then the default setting, matching
            // the table's column order.
            sb.Append(" @DefaultSetting)");
            // Dapper issues one INSERT per element in the constructor's transaction and sums the
            // counts.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
