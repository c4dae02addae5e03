/*
 * Reads and writes coefficient rows of basic unit prices in M_BasicUnitPriceCoefficients. Select
 * returns the coefficients for one basic unit price code. Insert stores a batch asynchronously
 * under the DAO's Transaction, so it can join work done by other DAOs on the same connection and
 * transaction.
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
    public sealed class BasicUnitPriceCoefficientDao : BaseDao
    {
        public BasicUnitPriceCoefficientDao(SQLiteConnection connection) : base(connection)
        {
        }

        public BasicUnitPriceCoefficientDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// Returns all matching coefficient rows, possibly none, and buffers them in memory before
        /// returning.
        /// </summary>
        public IEnumerable<BasicUnitPriceCoefficientDBEntity> Select(string basicUnitPriceCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" BasicUnitPriceCode,");
            sql.Append(" BasicUnitPriceSequence,");
            sql.Append(" CoefficientSymbol,");
            sql.Append(" CoefficientName,");
            sql.Append(" Coefficient");
            sql.Append(" FROM M_BasicUnitPriceCoefficients");
            sql.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            // The filter is fixed to BasicUnitPriceSequence 1, so coefficients stored under any
            // other sequence are never returned here.
            sql.Append(" AND BasicUnitPriceSequence = 1");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            return Connection.Query<BasicUnitPriceCoefficientDBEntity>(sql.ToString(), param, buffered: true);
        }

        /// <summary>
        /// Dapper runs the INSERT for every list element and sums the affected rows. For example,
        /// two coefficients give 2 and an empty list gives 0. The cancellation token is passed
        /// through to the command.
        /// </summary>
        public Task<int> Insert(IList<BasicUnitPriceCoefficientDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_BasicUnitPriceCoefficients");
            // No column list is given, so the parameter order must match the table's five columns.
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @BasicUnitPriceSequence,");
            sql.Append(" @CoefficientSymbol,");
            sql.Append(" @CoefficientName,");
            sql.Append(" @Coefficient)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
