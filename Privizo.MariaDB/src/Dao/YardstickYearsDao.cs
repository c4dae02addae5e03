/*
 * Reads, inserts and deletes M_YardstickYears rows, which hold year, month, revision, an Enabled
 * flag and update columns. Both Select overloads return enabled rows only, newest first. The
 * second overload also requires that the given orderer and standard category codes exist for the
 * same year, month and revision. Insert and Delete act by those three values and run without the
 * base Transaction.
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
    public class YardstickYearsDao : BaseDao
    {
        public YardstickYearsDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// Sorts by the string CONCAT of year and month in descending order, then by revision in
        /// descending order. Year 2024 with month 03 gives 202403, which sorts above 2023 with 12
        /// (202312), and within one month revision 2 comes before revision 1. String order matches
        /// date order only while every month string has the same width.
        /// </summary>
        public List<YardstickYearsDBEntity> Select()
        {
            var sb = new StringBuilder();
            //値取得
            sb.Append("SELECT");
            sb.Append(" MYY.YardstickYear AS YardstickYear,");
            sb.Append(" MYY.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYY.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYY.Enabled AS Enabled,");
            sb.Append(" MYY.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYY.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickYears MYY");
            //条件取得
            sb.Append(" WHERE MYY.Enabled = True");
            //ソート条件
            sb.Append(" ORDER BY CONCAT(MYY.YardstickYear, MYY.YardstickMonth) DESC, MYY.YardstickRevision DESC");
            return Connection.Query<YardstickYearsDBEntity>(sb.ToString()).ToList();
        }

        /// <summary>
        /// Returns the same columns and order as the first overload, but keeps only year rows that
        /// have the given orderer category and, under it, the given standard category. Because
        /// these are inner joins, a year row repeats once per matching category pair and drops out
        /// when either category is missing.
        /// </summary>
        public List<YardstickYearsDBEntity> Select(string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            var sb = new StringBuilder();
            //値取得
            sb.Append("SELECT");
            sb.Append(" MYY.YardstickYear AS YardstickYear,");
            sb.Append(" MYY.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYY.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYY.Enabled AS Enabled,");
            sb.Append(" MYY.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYY.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickYears MYY");
            // For inner joins, comparing the codes to parameters in ON gives the same rows as
            // doing it in WHERE.
            sb.Append(" INNER JOIN M_YardstickOrdererCategories MYOC");
            sb.Append(" ON MYOC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYOC.YardstickRevision = MYY.YardstickRevision");
            sb.Append(" AND MYOC.YardstickMonth = MYY.YardstickMonth");
            sb.Append(" AND MYOC.YardstickYear = MYY.YardstickYear");
            sb.Append(" INNER JOIN M_YardstickStandardCategories MYSC");
            sb.Append(" ON MYSC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYSC.YardstickOrdererCategoryCode = MYOC.YardstickOrdererCategoryCode");
            sb.Append(" AND MYSC.YardstickRevision = MYOC.YardstickRevision");
            sb.Append(" AND MYSC.YardstickMonth = MYOC.YardstickMonth");
            sb.Append(" AND MYSC.YardstickYear = MYOC.YardstickYear");
            //条件取得
            sb.Append(" WHERE MYY.Enabled = True");
            //ソート条件
            sb.Append(" ORDER BY CONCAT(MYY.YardstickYear, MYY.YardstickMonth) DESC, MYY.YardstickRevision DESC");

            var param = new
            {
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };
            return Connection.Query<YardstickYearsDBEntity>(sb.ToString(), param).ToList();
        }

        /// <summary>
        /// The six placeholders bind by position to the table's columns. Returns the affected-row
        /// count.
        /// </summary>
        public int Insert(YardstickYearsDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickYears");
            sb.Append(" VALUES(");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            var param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// Deletes by year, month and revision only, leaving category and unit price rows with
        /// those values in place. Returns 0 when nothing matched.
        /// </summary>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision)
        {
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickYears");
            sb.Append(" WHERE YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickYear = @YardstickYear");
            var param = new
            {
                YardstickRevision = yardstickRevision,
                YardstickMonth = yardstickMonth,
                YardstickYear = yardstickYear
            };
            return Connection.Execute(sb.ToString(), param);
        }
    }
}
