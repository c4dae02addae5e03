/*
 * Looks up and bulk-inserts site-closing corrections, which link a basic unit price code and
 * sequence to a coefficient code.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public sealed class MarketUnitPriceSiteClosingCorrectionDao : Bases.BaseDao
    {
        public MarketUnitPriceSiteClosingCorrectionDao(SQLiteConnection connection) :
            base(connection)
        { }

        public MarketUnitPriceSiteClosingCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// Only the row with BasicUnitPriceSequence 1 is read, so corrections stored under other
        /// sequences for the same code are ignored. SingleOrDefault returns null when no row
        /// matches. It throws InvalidOperationException if two rows share the code with sequence 1.
        /// </summary>
        public MarketUnitPriceSiteClosingCorrectionDBEntity Select(string basicUnitPriceCode)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append("    BasicUnitPriceCode,");
            sql.Append("    BasicUnitPriceSequence,");
            sql.Append("    CoefficientCode");
            sql.Append(" FROM M_MarketUnitPriceSiteClosingCorrections");
            sql.Append(" WHERE BasicUnitPriceCode = @BasicUnitPriceCode");
            sql.Append(" AND BasicUnitPriceSequence = 1");

            var param = new
            {
                BasicUnitPriceCode = basicUnitPriceCode
            };

            return Connection.Query<MarketUnitPriceSiteClosingCorrectionDBEntity>(sql.ToString(), param).SingleOrDefault();
        }

        /// <summary>
        /// The placeholders follow the table's column order, since VALUES names no columns. The
        /// caller must await the returned task before ending the transaction.
        /// </summary>
        public Task<int> Insert(IList<MarketUnitPriceSiteClosingCorrectionDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MarketUnitPriceSiteClosingCorrections");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @BasicUnitPriceSequence,");
            sql.Append(" @CoefficientCode)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
