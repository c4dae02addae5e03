/*
 * Reads, inserts and deletes remark lines of M_YardstickUnitPriceTableRemarks, which are numbered
 * by YardstickUnitPriceTableRemarksSequence within each year, month, revision, category pair and
 * yardstick code. Select returns a combination's remarks ordered by that sequence. Insert lets the
 * database number the new line through the subquery that GetQuerySequence builds, while CopyInsert
 * writes the sequence the entity carries. Delete removes every remark line of one yardstick code.
 * Values travel as Dapper named parameters, and the class is built only from a connection, so no
 * Transaction is passed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    public class YardstickUnitPriceTableRemarksDao : BaseDao
    {
        public YardstickUnitPriceTableRemarksDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Filters on five key columns but not YardstickCode, so lines of all yardstick codes come
        /// back. The ORDER BY uses only the sequence, so lines of different codes with equal
        /// sequence numbers sit together in no set order among themselves.
        /// </summary>
        public List<YardstickUnitPriceTableRemarksDBEntity> Select(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
        {
            var sb = new StringBuilder();
            //値取得
            sb.Append("SELECT");
            sb.Append(" MYUPTR.YardstickYear AS YardstickYear,");
            sb.Append(" MYUPTR.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYUPTR.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYUPTR.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYUPTR.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYUPTR.YardstickCode AS YardstickCode,");
            sb.Append(" MYUPTR.YardstickUnitPriceTableRemarksSequence AS YardstickUnitPriceTableRemarksSequence,");
            sb.Append(" MYUPTR.Remarks AS Remarks,");
            sb.Append(" MYUPTR.Enabled AS Enabled,");
            sb.Append(" MYUPTR.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYUPTR.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickUnitPriceTableRemarks MYUPTR");
            //条件取得
            sb.Append(" WHERE MYUPTR.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYUPTR.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYUPTR.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYUPTR.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYUPTR.YardstickYear = @YardstickYear");
            //ソート条件
            sb.Append(" ORDER BY MYUPTR.YardstickUnitPriceTableRemarksSequence");
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };
            return Connection.Query<YardstickUnitPriceTableRemarksDBEntity>(sb.ToString(), param).ToList();
        }

        /// <summary>
        /// Takes the sequence column from a scalar subquery rather than from the entity, so the
        /// caller does not choose the number. The other ten values bind to the VALUES list by
        /// position in table column order.
        /// </summary>
        public int Insert(YardstickUnitPriceTableRemarksDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickUnitPriceTableRemarks");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            // The parentheses turn the subquery text into a scalar expression. Its @ placeholders
            // bind to the same param object as the outer statement, so the count runs within the
            // new row's own six-column key. Example: existing sequences 1, 2 and 5 give 6. With no
            // existing line, MAX is NULL, NULL + 1 is NULL, and COALESCE yields 1.
            sb.Append(" (" + GetQuerySequence() + "),");
            sb.Append(" @Remarks,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                YardstickUnitPriceTableRemarksSequence = entity.YardstickUnitPriceTableRemarksSequence,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            // Returns the affected-row count, 1 for the inserted line.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// Same statement as Insert, except that the sequence comes from the entity's
        /// YardstickUnitPriceTableRemarksSequence. The caller therefore fixes the number and the
        /// line order, and this method does not check whether the number is already used under the
        /// same key.
        /// </summary>
        public int CopyInsert(YardstickUnitPriceTableRemarksDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickUnitPriceTableRemarks");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @YardstickUnitPriceTableRemarksSequence,");
            sb.Append(" @Remarks,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                YardstickUnitPriceTableRemarksSequence = entity.YardstickUnitPriceTableRemarksSequence,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// Removes every remark line of one yardstick code under the given year, month, revision
        /// and category pair, whatever its sequence. Returns the count removed, 0 when none
        /// matched.
        /// </summary>
        public int Delete(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode,
            string yardstickCode
            )
        {
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickUnitPriceTableRemarks");
            sb.Append(" WHERE YardstickCode = @YardstickCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");
            var param = new
            {
                YardstickCode = yardstickCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickRevision = yardstickRevision,
                YardstickMonth = yardstickMonth,
                YardstickYear = yardstickYear
            };
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// Returns SQL text, not a number: a SELECT of the largest sequence plus one among the rows
        /// that share all six key columns. The text holds only placeholders, so it must sit inside
        /// a statement whose parameters supply YardstickCode, both category codes, revision, month
        /// and year.
        /// </summary>
        private string GetQuerySequence()
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" COALESCE(MAX(MYUPTR.YardstickUnitPriceTableRemarksSequence) + 1, 1) AS YardstickUnitPriceTableRemarksSequence");
            sb.Append(" FROM M_YardstickUnitPriceTableRemarks MYUPTR");
            sb.Append(" WHERE MYUPTR.YardstickCode = @YardstickCode");
            sb.Append(" AND MYUPTR.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYUPTR.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYUPTR.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYUPTR.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYUPTR.YardstickYear = @YardstickYear");
            return sb.ToString();
        }
    }
}
