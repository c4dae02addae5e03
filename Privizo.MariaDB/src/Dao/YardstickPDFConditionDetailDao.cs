/*
 * Reads, adds and removes the PDF condition rows of M_YardstickPDFConditionDetails through Dapper,
 * using the MySqlConnection passed to the constructor. Every method filters on year, month,
 * revision, orderer category code and standard category code. Delete and the sequence subquery
 * also narrow to one YardstickCode. Insert lets the database number ConditionSequence by embedding
 * the SQL text from GetQuerySequence. CopyInsert writes the caller's ConditionSequence as given.
 * Each SQL string is rebuilt on every call, and all values travel as named @ parameters taken from
 * an anonymous object.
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
    public class YardstickPDFConditionDetailDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao, whose Connection property every method below runs on;
        /// no method here opens or disposes it.
        /// </summary>
        public YardstickPDFConditionDetailDao(MySqlConnection connection) : base(connection)
        {
        }

        #region 検索
        /// <summary>
        /// Returns all condition rows of one standard category across every yardstick code, or an
        /// empty list when none match. Dapper maps each selected column onto the entity property of
        /// the same name.
        /// </summary>
        public List<YardstickPDFConditionDetailDBEntity> Select(
            string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode
            )
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT");
            sb.Append(" MYPCD.YardstickYear,");
            sb.Append(" MYPCD.YardstickMonth,");
            sb.Append(" MYPCD.YardstickRevision,");
            sb.Append(" MYPCD.YardstickOrdererCategoryCode,");
            sb.Append(" MYPCD.YardstickStandardCategoryCode,");
            sb.Append(" MYPCD.YardstickCode,");
            sb.Append(" MYPCD.ConditionSequence,");
            sb.Append(" MYPCD.ConditionCode,");
            sb.Append(" MYPCD.ConditionItemCode,");
            sb.Append(" MYPCD.ConditionTitleRegex,");
            sb.Append(" MYPCD.Enabled,");
            sb.Append(" MYPCD.UpdateUserCode,");
            sb.Append(" MYPCD.UpdateTimestamp");
            // The MYPCD alias is reused by every column above and every condition below; the five
            // equality tests pin the whole key except YardstickCode.
            sb.Append(" FROM M_YardstickPDFConditionDetails MYPCD");

            //条件
            sb.Append(" WHERE MYPCD.YardstickYear = @YardstickYear");
            sb.Append(" AND MYPCD.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYPCD.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYPCD.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYPCD.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");

            // Sorting by YardstickCode and then ConditionSequence keeps each yardstick's
            // conditions together in numbered order, for example A 1, A 2, B 1.
            sb.Append(" ORDER BY MYPCD.YardstickCode,MYPCD.ConditionSequence");


            // The property names must equal the @ names in the SQL, because Dapper binds
            // parameters by name; renaming only one side leaves a parameter unbound.
            var query = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };

            return Connection.Query<YardstickPDFConditionDetailDBEntity>(sb.ToString(), query).ToList();
        }
        #endregion

        #region 登録
        /// <summary>
        /// Adds one row whose ConditionSequence is computed in SQL as the next number for the
        /// entity's six-part key, rather than read from the entity. Returns the affected row count
        /// from Execute.
        /// </summary>
        public int Insert(YardstickPDFConditionDetailDBEntity entity)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO M_YardstickPDFConditionDetails");
            // No column list follows the table name, so the values must cover every column in the
            // table's own order; adding or reordering a table column means changing this list.
            sb.Append(" VALUES (");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            // The parenthesised scalar subquery yields the next ConditionSequence for the same
            // year, month, revision, both category codes and YardstickCode. It reads its @
            // parameters from the same object as the outer statement.
            sb.Append(" (" + GetQuerySequence() + "),");
            sb.Append(" @ConditionCode,");
            sb.Append(" @ConditionItemCode,");
            sb.Append(" @ConditionTitleRegex,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");


            // This object carries all thirteen entity values; the subquery on the sequence line
            // reads six of them.
            var query = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                ConditionSequence = entity.ConditionSequence,
                ConditionCode = entity.ConditionCode,
                ConditionItemCode = entity.ConditionItemCode,
                ConditionTitleRegex = entity.ConditionTitleRegex,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), query);
        }

        /// <summary>
        /// Stores the entity exactly as given, including its ConditionSequence. Rows read by Select
        /// can therefore be written under another key with their order intact, once the caller
        /// changes the key fields.
        /// </summary>
        public int CopyInsert(YardstickPDFConditionDetailDBEntity entity)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO M_YardstickPDFConditionDetails");
            sb.Append(" VALUES (");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            // Unlike Insert, this stores the caller's ConditionSequence unchanged.
            sb.Append(" @ConditionSequence,");
            sb.Append(" @ConditionCode,");
            sb.Append(" @ConditionItemCode,");
            sb.Append(" @ConditionTitleRegex,");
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
                ConditionSequence = entity.ConditionSequence,
                ConditionCode = entity.ConditionCode,
                ConditionItemCode = entity.ConditionItemCode,
                ConditionTitleRegex = entity.ConditionTitleRegex,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), query);
        }
        #endregion

        #region 削除
        /// <summary>
        /// Removes every condition row of one yardstick code within one standard category. Returns
        /// how many rows were deleted, or 0 when nothing matched.
        /// </summary>
        public int Delete(
            string yardstickYear, string yardstickMonth, short yardstickRevision,
            string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM M_YardstickPDFConditionDetails");
            sb.Append(" WHERE YardstickYear = @YardstickYear");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickCode = @YardstickCode");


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
        /// Returns SQL text, not a number. The text is meant to be embedded in parentheses inside a
        /// statement whose parameter object supplies the six @ values it names. Because it is
        /// static, it needs no connection.
        /// </summary>
        public static string GetQuerySequence()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT");
            // COALESCE handles the first row for a key: with no match MAX gives NULL, NULL + 1
            // stays NULL, and the result falls back to 1. With existing sequences 1, 2 and 5 the
            // next value is 6, so gaps left by deletes are not refilled.
            sb.Append(" COALESCE(MAX(MYPCD.ConditionSequence) + 1 , 1) AS ConditionSequence");
            sb.Append(" FROM M_YardstickPDFConditionDetails MYPCD");
            sb.Append(" WHERE MYPCD.YardstickYear = @YardstickYear");
            sb.Append(" AND MYPCD.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYPCD.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYPCD.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYPCD.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYPCD.YardstickCode = @YardstickCode");

            return sb.ToString();
        }
    }
}
