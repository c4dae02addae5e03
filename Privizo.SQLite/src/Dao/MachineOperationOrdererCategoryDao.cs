/*
 * Maintains orderer-category master rows keyed by category code. Upsert tries Update first and
 * falls back to Insert only when no row changed. Both statements run on the DAO's connection and
 * transaction through Dapper's synchronous Execute.
 */
using Dapper;
using System.Linq;
using System.Text;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
    public sealed class MachineOperationOrdererCategoryDao : BaseDao
    {
        public MachineOperationOrdererCategoryDao(SQLiteConnection connection) : base(connection) { }
        public MachineOperationOrdererCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction) { }

        public void Upsert(MachineOperationOrdererCategoryDBEntity entity)
        {
            // Update returns the affected row count. A count of 0 means no row has this code, so
            // the row is inserted; any positive count skips the insert. The count that Insert
            // returns is discarded.
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        public int Insert(MachineOperationOrdererCategoryDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationOrdererCategories");
            sql.Append(" VALUES");
            sql.Append(" (@MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationOrdererCategoryName,");
            sql.Append(" @DisplayOrder)");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        public int Update(MachineOperationOrdererCategoryDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE M_MachineOperationOrdererCategories");
            // Assigning the code to itself leaves the key unchanged, because the WHERE clause
            // matches on that same value.
            sql.Append(" SET MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode,");
            sql.Append(" MachineOperationOrdererCategoryName = @MachineOperationOrdererCategoryName,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            sql.Append(" WHERE MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

    }
}
