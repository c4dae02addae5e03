/*
 * Reads and writes addition-rate rows of basic unit prices in M_BasicUnitPriceAdditionRates.
 * Select returns the rates for one basic unit price code. Insert writes a batch asynchronously
 * under the DAO's Transaction, so it can share a transaction with other DAOs built on the same
 * connection and transaction.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public sealed class BasicUnitPriceAdditionRateDao : BaseDao
    {
        public BasicUnitPriceAdditionRateDao(SQLiteConnection connection) : base(connection)
        {
        }

        public BasicUnitPriceAdditionRateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// Returns every matching row, possibly none. The result is buffered, so it is fully read
        /// before the method returns.
        /// </summary>
        public IEnumerable<BasicUnitPriceAdditionRateDBEntity> Select(string basicUnitPriceCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" BasicUnitPriceCode,");
            sql.Append(" BasicUnitPriceSequence,");
            sql.Append(" AdditionSymbol,");
            sql.Append(" AdditionName,");
            sql.Append(" AdditionRate");
            sql.Append(" FROM M_BasicUnitPriceAdditionRates");
            sql.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            // Only rows whose BasicUnitPriceSequence is 1 are returned; rows with any other
            // sequence for the same code are never read here.
            sql.Append(" AND BasicUnitPriceSequence = 1");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            return Connection.Query<BasicUnitPriceAdditionRateDBEntity>(sql.ToString(), param, buffered: true);
        }

        /// <summary>
        /// Dapper runs the INSERT once per list element, and the task yields the total number of
        /// rows inserted. For example, a three-item list yields 3 and an empty list yields 0.
        /// </summary>
        public Task<int> Insert(IList<BasicUnitPriceAdditionRateDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_BasicUnitPriceAdditionRates");
            // VALUES has no column list, so the five parameters must follow the table's column
            // order exactly.
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @BasicUnitPriceSequence,");
            sql.Append(" @AdditionSymbol,");
            sql.Append(" @AdditionName,");
            sql.Append(" @AdditionRate)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
