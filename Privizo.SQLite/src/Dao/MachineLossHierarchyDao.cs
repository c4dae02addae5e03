/*
 * Bulk-inserts nodes of the machine loss hierarchy into M_MachineLossHierarchies. Each row names
 * its own node and its parent node, together with an element type, category data, a machine loss
 * code and a display order. Dapper runs the statement once per entity with the Transaction from
 * BaseDao.
 */
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public class MachineLossHierarchyDao : BaseDao
    {
        public MachineLossHierarchyDao(SQLiteConnection connection) : base(connection)
        {
        }

        public MachineLossHierarchyDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        public Task<int> Insert(IList<MachineLossHierarchyDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineLossHierarchies");
            sql.Append(" VALUES(");
            // The values bind by position: node, parent node, element type, category code,
            // category name, machine loss code, display order. The task yields the total number of
            // rows inserted.
            sql.Append(" @Node,");
            sql.Append(" @ParentNode,");
            sql.Append(" @ElementType,");
            sql.Append(" @CategoryCode,");
            sql.Append(" @CategoryName,");
            sql.Append(" @MachineLossCode,");
            sql.Append(" @DisplayOrder)");

            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
