/*
 * Maintains the standard-category master rows of machine operations. SelectList reads the whole
 * table, with aliased columns that match the entity's property names. Upsert writes a category by
 * attempting an Update and falling back to an Insert. Both run on the DAO's connection and
 * transaction through Dapper's synchronous Execute.
 */
using Dapper;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public sealed class MachineOperationStandardCategoryDao : BaseDao
    {
        public MachineOperationStandardCategoryDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationStandardCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// Returns every category with no filter and no ORDER BY, so DisplayOrder is read but not
        /// used for sorting; callers must sort if order matters.
        /// </summary>
        public IEnumerable<MachineOperationStandardCategoryDBEntity> SelectList()
        {
            var query = new StringBuilder();
            query.Append("SELECT");
            query.Append(" MMOSC.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            query.Append(" MMOSC.MachineOperationStandardCategoryName AS MachineOperationStandardCategoryName,");
            query.Append(" MMOSC.DisplayOrder AS DisplayOrder");
            query.Append(" FROM M_MachineOperationStandardCategories MMOSC");
            return Connection.Query<MachineOperationStandardCategoryDBEntity>(query.ToString());
        }

        public void Upsert(MachineOperationStandardCategoryDBEntity entity)
        {
            // Only a zero count from Update leads to Insert. For a new code, Update returns 0 and
            // the row is inserted. For an existing code, it returns a positive count and nothing
            // else runs.
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        public int Insert(MachineOperationStandardCategoryDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationStandardCategories");
            sql.Append(" VALUES");
            sql.Append(" (@MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryName,");
            sql.Append(" @DisplayOrder)");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        public int Update(MachineOperationStandardCategoryDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE M_MachineOperationStandardCategories");
            // The code is set to its own value, so it never changes; only the name and
            // DisplayOrder are actually updated.
            sql.Append(" SET MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode,");
            sql.Append(" MachineOperationStandardCategoryName = @MachineOperationStandardCategoryName,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            sql.Append(" WHERE MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

    }
}
