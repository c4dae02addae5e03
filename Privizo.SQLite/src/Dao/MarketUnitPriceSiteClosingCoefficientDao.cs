/*
 * Reads all site-closing coefficients and bulk-inserts new ones in
 * M_MarketUnitPriceSiteClosingCoefficients. Each row holds a coefficient code, an accomplish code,
 * a name, a section and the coefficient value.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public sealed class MarketUnitPriceSiteClosingCoefficientDao : Bases.BaseDao
    {
        public MarketUnitPriceSiteClosingCoefficientDao(SQLiteConnection connection) :
            base(connection)
        { }

        public MarketUnitPriceSiteClosingCoefficientDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// This returns every row with no filter and no ORDER BY, so callers must not rely on row
        /// order. The selected column names match the entity's properties, which Dapper needs to
        /// map them by name.
        /// </summary>
        public IEnumerable<MarketUnitPriceSiteClosingCoefficientDBEntity> Select()
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append("    CoefficientCode,");
            sql.Append("    AccomplishCode,");
            sql.Append("    CoefficientName,");
            sql.Append("    CoefficientSection,");
            sql.Append("    Coefficient");
            sql.Append(" FROM M_MarketUnitPriceSiteClosingCoefficients");

            return Connection.Query<MarketUnitPriceSiteClosingCoefficientDBEntity>(sql.ToString());
        }

        /// <summary>
        /// The five placeholders follow the table's column order because VALUES names no columns.
        /// The unawaited task must complete before the transaction is committed or disposed.
        /// </summary>
        public Task<int> Insert(IList<MarketUnitPriceSiteClosingCoefficientDBEntity> entities, CancellationToken cancellationToken)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MarketUnitPriceSiteClosingCoefficients");
            sql.Append(" VALUES(");
            sql.Append(" @CoefficientCode,");
            sql.Append(" @AccomplishCode,");
            sql.Append(" @CoefficientName,");
            sql.Append(" @CoefficientSection,");
            sql.Append(" @Coefficient)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
