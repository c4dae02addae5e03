/*
 * Reads and writes basic unit price aggregate categories in M_BasicUnitPriceAggregates. Select
 * lists every aggregate in DisplayOrder. Insert writes a batch asynchronously under the DAO's
 * Transaction and reports the number of rows written.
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
    public sealed class BasicUnitPriceAggregateDao : BaseDao
    {
        public BasicUnitPriceAggregateDao(SQLiteConnection connection) : base(connection)
        {
        }

        public BasicUnitPriceAggregateDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// Reads all rows with no filter and sorts them ascending by DisplayOrder. Rows with equal
        /// DisplayOrder have no defined relative order.
        /// </summary>
        public IEnumerable<BasicUnitPriceAggregateDBEntity> Select()
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MBUPA.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" MBUPA.BasicUnitPriceAggregateCategoryName AS BasicUnitPriceAggregateCategoryName,");
            sql.Append(" MBUPA.BasicUnitPriceType AS BasicUnitPriceType,");
            sql.Append(" MBUPA.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_BasicUnitPriceAggregates MBUPA");
            sql.Append(" ORDER BY MBUPA.DisplayOrder");

            return Connection.Query<BasicUnitPriceAggregateDBEntity>(sql.ToString(), buffered: true);
        }

        /// <summary>
        /// Dapper executes the statement once for each entity, so the task result is the sum of
        /// rows inserted. For example, four entities give 4. Cancelling the token stops the
        /// remaining executions.
        /// </summary>
        public Task<int> Insert(IList<BasicUnitPriceAggregateDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_BasicUnitPriceAggregates");
            // The positional VALUES list relies on the table's columns being code, name, type and
            // display order, in that order.
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceAggregateCategoryCode,");
            sql.Append(" @BasicUnitPriceAggregateCategoryName,");
            sql.Append(" @BasicUnitPriceType,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
