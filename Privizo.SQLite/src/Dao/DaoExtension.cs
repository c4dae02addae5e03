/*
 * Lets the DAOs pass a cancellation token to Dapper's async execute through plain positional
 * arguments.
 */
namespace Privizo.SQLite.Dao
{
    using System.Data;
    using System.Threading;
    using System.Threading.Tasks;
    using Dapper;

    public static class DaoExtension
    {
        public static Task<int> ExecuteAsync(
            this IDbConnection cnn,
            string sql,
            object param = null,
            IDbTransaction transaction = null,
            CancellationToken cancellationToken = default)
        {
            // Wraps the arguments in a buffered CommandDefinition so the token reaches Dapper's
            // asynchronous execution.
            return cnn.ExecuteAsync(
                new CommandDefinition(sql, param, transaction, flags: CommandFlags.Buffered, cancellationToken: cancellationToken));
        }
    }
}
