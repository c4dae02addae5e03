/*
 * Keeps the remark lines of M_YardstickRemarks. Select lists the remarks of one standard category.
 * Insert appends a remark with the next free YardstickRemarksSequence, CopyInsert writes the
 * caller's sequence unchanged, and Delete clears the remarks of one yardstick code. All SQL runs
 * through Dapper on the connection passed to the constructor, with values bound as @ parameters
 * from anonymous objects. Insert splices in the text from the private GetQuerySequence, so that
 * subquery and Insert's parameter object must agree on parameter names.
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
    public class YardstickRemarksDao : BaseDao
    {
        /// <summary>
        /// Hands the connection to BaseDao; every query in this class runs on that Connection.
        /// </summary>
        public YardstickRemarksDao(MySqlConnection connection) : base(connection)
        {
        }

        #region 検索
        /// <summary>
        /// Returns the remarks of every yardstick code under the five-part key, or an empty list
        /// when none exist. The AS aliases repeat the column names, so Dapper maps them onto entity
        /// properties of the same name.
        /// </summary>
        public List<YardstickRemarksDBEntity> Select(
           string yardstickYear, string yardstickMonth, short yardstickRevision,
           string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode
           )
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MYR.YardstickYear AS YardstickYear,");
            sb.Append(" MYR.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYR.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYR.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYR.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYR.YardstickCode AS YardstickCode,");
            sb.Append(" MYR.YardstickRemarksSequence AS YardstickRemarksSequence,");
            sb.Append(" MYR.Remarks AS Remarks,");
            sb.Append(" MYR.Enabled AS Enabled,");
            sb.Append(" MYR.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYR.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickRemarks MYR");
            //条件
            sb.Append(" WHERE MYR.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");           
            // The conditions run from standard category up to year. Equality tests joined by AND
            // select the same rows in any order, so this order has no effect on the result.
            sb.Append(" AND MYR.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYR.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYR.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYR.YardstickYear = @YardstickYear");
            // Only the remark sequence is sorted, not YardstickCode, so remarks of different codes
            // interleave, for example A 1, B 1, A 2. Rows that share a sequence number come back
            // in no set order.
            sb.Append(" ORDER BY MYR.YardstickRemarksSequence");


            // These names must equal the @ names in the SQL text, because Dapper binds parameters
            // by name.
            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,                
                YardstickStandardCategoryCode= yardstickStandardCategoryCode,              
            };

            return Connection.Query<YardstickRemarksDBEntity>(sb.ToString(), query).ToList();
        }
        #endregion

        #region 登録
        /// <summary>
        /// INSERT
        /// </summary>
        public int Insert(YardstickRemarksDBEntity entity)
        {
            // Appends one remark. YardstickRemarksSequence is chosen in SQL as one past the
            // highest value for the same yardstick code and key, so the stored sequence is not the
            // entity's own. Returns the row count from Execute.
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO M_YardstickRemarks");
            // No column list is given, so the values must match the table's column count and
            // order.
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            // The subquery text from GetQuerySequence is wrapped in parentheses so it is evaluated
            // as one scalar value. It reads the six key parameters from the object built below.
            sb.Append(" (" + GetQuerySequence() + "),");
            sb.Append(" @Remarks,");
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
                YardstickCode = entity.YardstickCode,
                YardstickRemarksSequence = entity.YardstickRemarksSequence,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), query);
        }

        /// <summary>
        /// INSERT
        /// </summary>
        public int CopyInsert(YardstickRemarksDBEntity entity)
        {
            // Stores the entity including its YardstickRemarksSequence, so copied remarks keep
            // their numbering instead of being renumbered.
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO M_YardstickRemarks");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @YardstickRemarksSequence,");
            sb.Append(" @Remarks,");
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
                YardstickCode = entity.YardstickCode,
                YardstickRemarksSequence = entity.YardstickRemarksSequence,
                Remarks = entity.Remarks,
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
           string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            // Removes all remarks of one yardstick code under the key. Returns the number of rows
            // deleted, or 0 if none matched.
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM M_YardstickRemarks");
            sb.Append(" WHERE YardstickCode = @YardstickCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");
            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode

            };

            return Connection.Execute(sb.ToString(), query);
        }
        #endregion
        /// <summary>
        /// Builds only the SQL text of the next-sequence subquery. Within this class it is used
        /// only by Insert, whose parameter object supplies the six @ values it references.
        /// </summary>
        private string GetQuerySequence()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT");
            // Example: existing sequences 1 and 3 for the code give 4. With no rows, MAX yields
            // NULL and COALESCE returns 1.
            sb.Append(" COALESCE(MAX(MYR.YardstickRemarksSequence) + 1, 1) AS YardstickRemarksSequence");
            sb.Append(" FROM M_YardstickRemarks MYR");
            sb.Append(" WHERE MYR.YardstickCode = @YardstickCode");
            sb.Append(" AND MYR.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYR.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYR.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYR.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYR.YardstickYear = @YardstickYear");

            return sb.ToString();
        }
    }
}
