/*
 * Writes basic unit price master rows into M_BasicUnitPrices. Its only operation is a batch
 * insert, which runs under the DAO's Transaction.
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
    public class BasicUnitPriceDao : BaseDao
    {
        public BasicUnitPriceDao(SQLiteConnection connection) : base(connection)
        {
        }

        public BasicUnitPriceDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// Dapper executes the eight-parameter INSERT once per entity, and the task yields the
        /// total number of rows inserted, so a list of 10 gives 10. The positional VALUES clause
        /// requires the table's columns to follow exactly this order, from BasicUnitPriceCode
        /// through DisplayOrder.
        /// </summary>
        public Task<int> Insert(IList<BasicUnitPriceDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_BasicUnitPrices");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @BasicUnitPriceDisplayCode,");
            sql.Append(" @BasicUnitPriceName,");
            sql.Append(" @BasicUnitPriceNameKana,");
            sql.Append(" @BasicUnitPriceNameAlias,");
            sql.Append(" @BasicUnitPriceStandardName,");
            sql.Append(" @BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
