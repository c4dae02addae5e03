/*
 * Reads, inserts and deletes rows of M_YardstickUnitPriceTables, whose columns include year,
 * month, revision, orderer and standard category codes, yardstick code, table name, quantity
 * survey formula and unit. Each method builds SQL with a StringBuilder and passes values to Dapper
 * as named parameters. Select returns every yardstick code under one year, month, revision and
 * category pair, and Delete narrows that to one yardstick code. The class is built only from a
 * connection, so its statements run without the base Transaction.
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
    public class YardstickUnitPriceTableDao : BaseDao
    {
        public YardstickUnitPriceTableDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// The WHERE covers five columns and leaves out YardstickCode, so one call returns the rows
        /// of all yardstick codes for that combination. The rows come in no set order, and the list
        /// is empty when none match.
        /// </summary>
        public List<YardstickUnitPriceTableDBEntity> Select(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
        {
            var sb = new StringBuilder();
            //値取得
            sb.Append("SELECT");
            // Aliases equal to the column names let Dapper fill the entity properties of the same
            // name.
            sb.Append(" MYUPT.YardstickYear AS YardstickYear,");
            sb.Append(" MYUPT.YardstickMonth AS YardstickMonth,");
            sb.Append(" MYUPT.YardstickRevision AS YardstickRevision,");
            sb.Append(" MYUPT.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sb.Append(" MYUPT.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sb.Append(" MYUPT.YardstickCode AS YardstickCode,");
            sb.Append(" MYUPT.UnitPriceTableName AS UnitPriceTableName,");
            sb.Append(" MYUPT.QuantitySurveyFormula AS QuantitySurveyFormula,");
            sb.Append(" MYUPT.Unit AS Unit,");
            sb.Append(" MYUPT.Enabled AS Enabled,");
            sb.Append(" MYUPT.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MYUPT.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_YardstickUnitPriceTables MYUPT");
            //条件取得
            sb.Append(" WHERE MYUPT.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND MYUPT.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND MYUPT.YardstickRevision = @YardstickRevision");
            sb.Append(" AND MYUPT.YardstickMonth = @YardstickMonth");
            sb.Append(" AND MYUPT.YardstickYear = @YardstickYear");
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
            };
            // Parameters bind to the @ placeholders by name, so the order of the WHERE terms does
            // not matter.
            return Connection.Query<YardstickUnitPriceTableDBEntity>(sb.ToString(), param).ToList();
        }

        /// <summary>
        /// VALUES without a column list binds the twelve placeholders by position, so their order
        /// must track the table's column order. The property names in param must equal the
        /// placeholder names. Returns the affected-row count, 1 for the inserted row.
        /// </summary>
        public int Insert(YardstickUnitPriceTableDBEntity entity)
        {
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickUnitPriceTables");
            sb.Append(" VALUES ");
            sb.Append("(@YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @UnitPriceTableName,");
            sb.Append(" @QuantitySurveyFormula,");
            sb.Append(" @Unit,");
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
                UnitPriceTableName = entity.UnitPriceTableName,
                QuantitySurveyFormula = entity.QuantitySurveyFormula,
                Unit = entity.Unit,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp,
            };
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// Removes the rows that match all six arguments and returns how many were removed, 0 when
        /// none matched. Rows in other tables with the same key values are not touched by this
        /// statement.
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
            sb.Append("DELETE FROM M_YardstickUnitPriceTables");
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
            // Dapper's Execute returns the affected-row count reported by the driver.
            return Connection.Execute(sb.ToString(), param);
        }
    }
}
