/*
 * Reads and writes machine loss categories in M_MachineLossCategories, each made up of a code, a
 * name and a display order. SelectList returns every category, Select fetches one by code, and
 * Upsert updates a category by code or inserts it when the code is new. Insert and Update both
 * write DisplayOrder directly from the entity.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public sealed class MachineLossCategoryDao : BaseDao
    {
        public MachineLossCategoryDao(SQLiteConnection connection) : base(connection)
        {
        }

        public MachineLossCategoryDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        public IEnumerable<MachineLossCategoryDBEntity> SelectList()
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MMLC.MachineLossCategoryCode AS MachineLossCategoryCode,");
            sql.Append(" MMLC.MachineLossCategoryName AS MachineLossCategoryName,");
            sql.Append(" MMLC.DisplayOrder AS DisplayOrder");
            // There is no WHERE and no ORDER BY, so all categories come back in the order SQLite
            // yields them, and callers can sort on DisplayOrder.
            sql.Append(" FROM M_MachineLossCategories MMLC");

            return Connection.Query<MachineLossCategoryDBEntity>(sql.ToString());
        }

        public MachineLossCategoryDBEntity Select(string machineLossCategoryCode)
        {
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MMLC.MachineLossCategoryCode AS MachineLossCategoryCode,");
            sql.Append(" MMLC.MachineLossCategoryName AS MachineLossCategoryName,");
            sql.Append(" MMLC.DisplayOrder AS DisplayOrder");
            sql.Append(" FROM M_MachineLossCategories MMLC");
            sql.Append(" WHERE MMLC.MachineLossCategoryCode = @MachineLossCategoryCode");

            var param = new
            {
                MachineLossCategoryCode = machineLossCategoryCode
            };

            // whereでMachineLossCategoryCodeを指定しているため、2件以上行が返ってくることは
            // 正常状態ではありえないが、取得件数が1件でない場合はnullを返す
            var results = Connection.Query<MachineLossCategoryDBEntity>(sql.ToString(), param);
            // Zero rows and more than one row both yield null; the method returns a row only when
            // exactly one matches.
            if (results.Count() != 1)
            {
                return null;
            }

            return results.FirstOrDefault();
        }

        /// <summary>
        /// Update reports how many rows have the code. A count of 0 means the category is new and
        /// Insert adds it, so calling Upsert again with the same code updates the row rather than
        /// duplicating it.
        /// </summary>
        public void Upsert(MachineLossCategoryDBEntity entity)
        {
            if (Update(entity) == 0)
            {
                Insert(entity);
            }
        }

        /// <summary>
        /// Insert and Update are public, so callers can bypass Upsert. The values bind by position
        /// as code, name, display order.
        /// </summary>
        public int Insert(MachineLossCategoryDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineLossCategories");
            sql.Append(" VALUES");
            sql.Append(" (@MachineLossCategoryCode,");
            sql.Append(" @MachineLossCategoryName,");
            sql.Append(" @DisplayOrder)");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }

        public int Update(MachineLossCategoryDBEntity entity)
        {
            var sql = new StringBuilder();
            sql.Append("UPDATE M_MachineLossCategories");
            sql.Append(" SET MachineLossCategoryCode = @MachineLossCategoryCode,");
            sql.Append(" MachineLossCategoryName = @MachineLossCategoryName,");
            sql.Append(" DisplayOrder = @DisplayOrder");
            // The code is matched and written back unchanged, while the name and display order are
            // overwritten from the entity.
            sql.Append(" WHERE MachineLossCategoryCode = @MachineLossCategoryCode");

            return Connection.Execute(sql.ToString(), entity, Transaction);
        }
    }
}
