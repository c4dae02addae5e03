/*
 * Adds and removes rows of M_BasicUnitPriceRoundSettings through Dapper on the connection held by
 * BaseDao. Each row stores, for one unit-price code under a year, month, revision and category
 * code, yen-stop, significant-digit and rounding settings, each as a flag or length and a method.
 * Insert writes one row from an entity, and Delete clears all rows for a key.
 */
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基礎物件単価_M_四捨五入設定情報
    /// </summary>
    public sealed class BasicUnitPriceRoundSettingDao : BaseDao
    {
        public BasicUnitPriceRoundSettingDao(MySqlConnection connection) : base(connection) { }

        #region Insert
        /// <summary>
        /// Inserts one settings row and returns the affected-row count, which is 1 when the row is
        /// written. Because the statement names each target column, it does not depend on the
        /// table's column order, only on the column names still matching.
        /// </summary>
        public int Insert(BasicUnitPriceRoundSettingDBEntity entity)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("INSERT INTO M_BasicUnitPriceRoundSettings(");
            sqlBuilder.Append(" BasicUnitPriceYear,");
            sqlBuilder.Append(" BasicUnitPriceMonth,");
            sqlBuilder.Append(" BasicUnitPriceRevision,");
            sqlBuilder.Append(" BasicUnitPriceCategoryCode,");
            sqlBuilder.Append(" BasicUnitPriceCode,");
            sqlBuilder.Append(" IsYenStop,");
            sqlBuilder.Append(" YenStopLength,");
            sqlBuilder.Append(" YenStopMethod,");
            sqlBuilder.Append(" IsSignificantDigits,");
            sqlBuilder.Append(" SignificantDigitsLength,");
            sqlBuilder.Append(" SignificantDigitsMethod,");
            sqlBuilder.Append(" RoundLength,");
            sqlBuilder.Append(" RoundMethod,");
            sqlBuilder.Append(" Enabled,");
            sqlBuilder.Append(" UpdateUserCode,");
            sqlBuilder.Append(" UpdateTimestamp) ");
            // The VALUES list must stay in the same order as the column list above, since each
            // value is matched to a column by position within this statement.
            sqlBuilder.Append(" VALUES (");
            sqlBuilder.Append(" @BasicUnitPriceYear,");
            sqlBuilder.Append(" @BasicUnitPriceMonth,");
            sqlBuilder.Append(" @BasicUnitPriceRevision,");
            sqlBuilder.Append(" @BasicUnitPriceCategoryCode,");
            sqlBuilder.Append(" @BasicUnitPriceCode,");
            sqlBuilder.Append(" @IsYenStop,");
            sqlBuilder.Append(" @YenStopLength,");
            sqlBuilder.Append(" @YenStopMethod,");
            sqlBuilder.Append(" @IsSignificantDigits,");
            sqlBuilder.Append(" @SignificantDigitsLength,");
            sqlBuilder.Append(" @SignificantDigitsMethod,");
            sqlBuilder.Append(" @RoundLength,");
            sqlBuilder.Append(" @RoundMethod,");
            sqlBuilder.Append(" @Enabled,");
            sqlBuilder.Append(" @UpdateUserCode,");
            sqlBuilder.Append(" @UpdateTimestamp)");

            // The entity's values are copied into an anonymous object whose property names match
            // the @ placeholders. Adding a column therefore means adding it in three places: the
            // column list, the VALUES list and here.
            var param = new
            {
                BasicUnitPriceYear = entity.BasicUnitPriceYear,
                BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                BasicUnitPriceCode = entity.BasicUnitPriceCode,
                IsYenStop = entity.IsYenStop,
                YenStopLength = entity.YenStopLength,
                YenStopMethod = entity.YenStopMethod,
                IsSignificantDigits = entity.IsSignificantDigits,
                SignificantDigitsLength = entity.SignificantDigitsLength,
                SignificantDigitsMethod = entity.SignificantDigitsMethod,
                RoundLength = entity.RoundLength,
                RoundMethod = entity.RoundMethod,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sqlBuilder.ToString(), param);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes every settings row for the four key values, across all BasicUnitPriceCode
        /// values, and returns the number removed, or 0 when none match. There is no Enabled
        /// condition, so disabled rows are removed too.
        /// </summary>
        public int Delete(
            string basicUnitPriceYear,
            string basicUnitPriceMonth,
            short basicUnitPriceRevision,
            string basicUnitPriceCategoryCode)
        {
            var sqlBuilder = new StringBuilder();
            sqlBuilder.Append("DELETE FROM M_BasicUnitPriceRoundSettings");
            sqlBuilder.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            sqlBuilder.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sqlBuilder.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sqlBuilder.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode,
            };

            return Connection.Execute(sqlBuilder.ToString(), param);
        }
        #endregion
    }
}
