/*
 * Manages the standard category list in M_YardstickStandardCategories for one year, month,
 * revision and orderer category. Select returns only enabled categories, in DisplayOrder order.
 * Insert places a new category after the last one by computing DisplayOrder in a subquery, and
 * Delete clears the whole list for the key. DisplayOrder is never taken from the caller in this
 * class; the database always assigns it.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class YardstickStandardCategoryDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; Select, Insert and Delete all run on it.
        /// </summary>
        public YardstickStandardCategoryDao(MySqlConnection connection) : base(connection)
        {
        }

        #region 検索
        /// <summary>
        /// Select
        /// </summary>
        public List<YardstickStandardCategoryDBEntity> Select(
            string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode
            )
        {
            // Returns the enabled categories of the four-part key, ordered for display, or an
            // empty list. Disabled rows are left out, so this list can be shorter than what Delete
            // would remove for the same key.
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MYSC.YardstickYear AS YardstickYear,");
            sb.Append(" MYSC.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYSC.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYSC.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYSC.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYSC.YardstickStandardCategoryName AS YardstickStandardCategoryName,");
            sb.Append(" MYSC.DisplayOrder AS DisplayOrder,");
            sb.Append(" MYSC.Enabled AS Enabled,");
            sb.Append(" MYSC.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYSC.UpdateTimestamp AS UpdateTimestamp");
            // The Enabled = True test below drops disabled categories; the other four tests pin
            // the key.
            sb.Append(" FROM M_YardstickStandardCategories MYSC");
            //条件
            sb.Append(" WHERE MYSC.Enabled = True");
            sb.Append(" AND MYSC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYSC.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYSC.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYSC.YardstickYear = @YardstickYear");

            // Rows with equal DisplayOrder come back in no set order.
            sb.Append(" ORDER BY MYSC.DisplayOrder");
            

            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
            };

            return Connection.Query<YardstickStandardCategoryDBEntity>(sb.ToString(), query).ToList();
        }
        #endregion

        #region 登録  
        /// <summary>
        /// INSERT
        /// </summary>
        public int Insert(YardstickStandardCategoryDBEntity entity)
        {
            // Adds one category. DisplayOrder comes from the subquery rather than the entity, and
            // the parameter object carries no DisplayOrder at all. Returns the affected row count.
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO M_YardstickStandardCategories");
            // No column list is named, so the values must follow the table's column order, with
            // DisplayOrder in seventh place.
            sb.Append(" VALUES(");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickStandardCategoryName,");
            // The subquery is scoped to the four-part key without the standard category code. The
            // order therefore runs across all categories of that key and counts disabled rows too.
            // Existing orders 1, 2 and 3 give 4; an empty key gives 1 through COALESCE.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MYSC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_YardstickStandardCategories MYSC");
            sb.Append(" WHERE MYSC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYSC.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYSC.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYSC.YardstickYear = @YardstickYear),");            
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var query = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickStandardCategoryName = entity.YardstickStandardCategoryName,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), query);
        }
        #endregion

        #region 削除   
        /// <summary>
        /// DELETE
        /// </summary>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision,
           string yardstickOrdererCategoryCode)
        {
            // Removes every standard category under the four-part key, whether enabled or not, and
            // returns the number of rows deleted.
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM M_YardstickStandardCategories");
            sb.Append(" WHERE YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");           
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");
            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,            

            };

            return Connection.Execute(sb.ToString(), query);
        }
        #endregion
    }
}
