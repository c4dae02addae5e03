/*
 * Contract for supplying database connections from a connection string, either unopened or already
 * opened.
 */
using System.Data;

namespace Privizo.MariaDB
{
    public interface IConnectionFactory
    {
        string ConnectionString { get; }

        IDbConnection CreateConnection();

        IDbConnection OpenConnection();
    }
}
