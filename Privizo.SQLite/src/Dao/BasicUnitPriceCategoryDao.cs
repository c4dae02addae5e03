/*
 * Looks up and saves basic unit price categories in M_BasicUnitPriceCategories. Select returns one
 * category by code, or null. Upsert tries an update first and inserts only when no row was
 * changed. Insert and Update are private, so callers write only through Upsert, and both run under
 * the DAO's Transaction.
 */
using System.Data.SQLite;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public sealed class BasicUnitPriceCategoryDao : BaseDao
    {
        public BasicUnitPriceCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        public BasicUnitPriceCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        public BasicUnitPriceCategoryDBEntity Select(string basicUnitPriceCategoryCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MBUPC.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sql.Append(" MBUPC.BasicUnitPriceCategoryName AS BasicUnitPriceCategoryName,");
            sql.Append(" MBUPC.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_BasicUnitPriceCategories MBUPC");
            sql.Append(" WHERE MBUPC.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

            var param = new
            {
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
            };

            var result = Connection.Query<BasicUnitPriceCategoryDBEntity>(sql.ToString(), param, buffered: true);
            // Returns null both when the code is absent and when it matches more than one row, so
            // a caller cannot tell those two cases apart. Only an exact single match is returned.
            if (result.Count() != 1)
            {
                return null;
            }

            return result.FirstOrDefault();
        }

        /// <summary>
        /// Update reports the number of affected rows. For example, code "A" already stored gives
        /// 1, and no insert follows. If "A" is absent, it gives 0 and one row is inserted. If the
        /// code appears twice, both rows are updated and nothing is inserted.
        /// </summary>
        public void Upsert(BasicUnitPriceCategoryDBEntity entity)
        {
            var ret = Update(entity);
            if (ret == 0)
            {
                Insert(entity);
            }
        }

        /// <summary>
        /// Positional VALUES, so the table's columns must be code, name and display order in that
        /// order.
        /// </summary>
        private int Insert(BasicUnitPriceCategoryDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_BasicUnitPriceCategories");
            sql.Append(" VALUES");
            sql.Append(" (@BasicUnitPriceCategoryCode,");
            sql.Append(" @BasicUnitPriceCategoryName,");
            sql.Append(" @DisplayOrder)");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// Matches on BasicUnitPriceCategoryCode and rewrites the name and display order of every
        /// row with that code.
        /// </summary>
        private int Update(BasicUnitPriceCategoryDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE M_BasicUnitPriceCategories");
            sql.Append(" SET BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode,");
            sql.Append(" BasicUnitPriceCategoryName = @BasicUnitPriceCategoryName,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            sql.Append(" WHERE BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }
    }
}
