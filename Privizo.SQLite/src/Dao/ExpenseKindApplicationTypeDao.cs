/*
 * Bulk-inserts the application type names of each expense kind, numbered by a sequence, within a
 * caller's transaction; the class has no read method.
 */
namespace Privizo.SQLite.Dao
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;

    public class ExpenseKindApplicationTypeDao : BaseDao
    {
        public ExpenseKindApplicationTypeDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        public Task<int> Insert(
            IList<ExpenseKindApplicationTypeDBEntity> entities, CancellationToken cancellationToken)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_ExpenseKindApplicationTypes");
            sb.Append(" VALUES(");
            sb.Append(" @ExpenseKindCode,");
            sb.Append(" @Sequence,");
            sb.Append(" @ApplicationTypeName)");
            // No Dapper using is needed here because this call binds to DaoExtension.ExecuteAsync
            // in the same namespace, which forwards to Dapper with the token.
            return this.Connection.ExecuteAsync(
                sb.ToString(), entities, this.Transaction, cancellationToken);
        }
    }
}
