/*
 * Bulk-writes standard area basic unit prices into
 * M_ConstructionPackageStandardAreaBasicUnitPrices, one code and one price per row. It passes the
 * list to DaoExtension.ExecuteAsync with the DAO's transaction and a cancellation token.
 * ConstructionPackageTokyoAreaBasicUnitPriceDao reads the same table.
 */
namespace Privizo.SQLite.Dao
{
    using Privizo.SQLite.Dao.Bases;
    using Privizo.SQLite.DBEntities;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class ConstructionPackageStandardAreaBasicUnitPriceDao : BaseDao
    {
        public ConstructionPackageStandardAreaBasicUnitPriceDao(SQLiteConnection connection)
            : base(connection)
        {
        }

        public ConstructionPackageStandardAreaBasicUnitPriceDao(SQLiteConnection connection, SQLiteTransaction transaction)
            : base(connection, transaction)
        {
        }

        //------------
        // Insert
        //------------

        public Task<int> Insert(IList<ConstructionPackageStandardAreaBasicUnitPriceDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageStandardAreaBasicUnitPrices");
            // The two values fill the table's columns by position, so the table's own column names
            // may differ from these parameter names.
            sql.Append(" VALUES(");
            sql.Append(" @StandardAreaBasicUnitPriceCode,");
            sql.Append(" @StandardAreaBasicUnitPrice)");

            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
