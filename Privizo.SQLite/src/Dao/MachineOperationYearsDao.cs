/*
 * Writes and deletes rows of M_MachineOperationYears, each a year, month and revision triple.
 * Upsert calls Update first and falls back to Insert. Every write passes the base class
 * Transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public sealed class MachineOperationYearsDao : Bases.BaseDao
    {
        public MachineOperationYearsDao(SQLiteConnection connection) :
            base(connection)
        { }

        public MachineOperationYearsDao(SQLiteConnection connection, SQLiteTransaction transaction) :
            base(connection, transaction)
        { }

        /// <summary>
        /// Update's WHERE matches on the same three values it sets, so it finds only a row
        /// identical to the entity and changes nothing. Upsert therefore inserts the triple when it
        /// is absent and otherwise leaves the table as is. For example, if the table holds revision
        /// 1 for a year and month and the entity carries revision 2, Update returns 0 and a second
        /// row is inserted beside the first.
        /// </summary>
        public void Upsert(MachineOperationYearsDBEntity entity)
        {
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        /// <summary>
        /// This builds an anonymous parameter object from the three properties. The placeholder
        /// order must match the table's column order, since VALUES names no columns.
        /// </summary>
        public int Insert(MachineOperationYearsDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationYears");
            sql.Append(" VALUES");
            sql.Append(" (@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision
            };

            return Connection.Execute(sql.ToString(), param, Transaction);
        }

        public int Update(MachineOperationYearsDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("UPDATE M_MachineOperationYears");
            sql.Append(" SET MachineOperationYear = @MachineOperationYear,");
            sql.Append(" MachineOperationMonth = @MachineOperationMonth,");
            sql.Append(" MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        /// <summary>
        /// Only the row matching all three values is removed, and zero is returned when none
        /// matches.
        /// </summary>
        public int Delete(MachineOperationYearsDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM M_MachineOperationYears");
            sql.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            return Connection.Execute(sql.ToString(), entity, Transaction);
        }
    }
}
