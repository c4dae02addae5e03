/*
 * Holds the connection and the optional transaction that derived classes run their SQL on; the
 * private setters fix both at construction.
 */
using MySql.Data.MySqlClient;
using System.Data;

namespace Privizo.MariaDB.Dao.Bases
{
    public abstract class BaseDao
    {
        protected IDbConnection Connection { get; private set; }
        protected IDbTransaction Transaction { get; private set; }
        /// <summary>
        /// Transaction stays null when this constructor is used.
        /// </summary>
        public BaseDao(IDbConnection connection)
        {
            this.Connection = connection;
        }
        public BaseDao(IDbConnection connection, IDbTransaction transaction)
        {
            this.Connection = connection;
            this.Transaction = transaction;
        }
    }
}
