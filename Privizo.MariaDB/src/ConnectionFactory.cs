/*
 * Creates MySQL client connections from one connection string fixed at construction.
 * CreateConnection returns a new connection that is not yet open. OpenConnection returns a new
 * connection that it has already opened, and the caller must close it.
 */
using System.Data;
using MySql.Data.MySqlClient;

namespace Privizo.MariaDB
{
    public class ConnectionFactory : IConnectionFactory
    {
        public ConnectionFactory(string connectionStrinig)
        {
            ConnectionString = connectionStrinig;
        }

        public string ConnectionString { get; }

        public IDbConnection CreateConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        public IDbConnection OpenConnection()
        {
            var cn = CreateConnection();
            cn.Open();
            return cn;
        }
    }
}
