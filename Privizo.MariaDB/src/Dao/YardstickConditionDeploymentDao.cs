/*
 * Reads, adds and removes rows of M_YardstickConditionDeployments through Dapper over the
 * MySqlConnection handed to the base class. Select fetches every row for one combination of year,
 * month, revision, orderer category and standard category. Delete narrows that same combination to
 * a single YardstickCode, and Insert writes one row built from an entity. Each method builds its
 * SQL text with a StringBuilder and passes every value as a named parameter in an anonymous
 * object. No method here begins or commits a transaction itself.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 見積条件配置 Dao
    /// </summary>
    public class YardstickConditionDeploymentDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlConnection</param>
        public YardstickConditionDeploymentDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 見積条件配置情報取得
        /// </summary>
        /// <param name="yardstickYear">見積根拠年</param>
        /// <param name="yardstickMonth">見積根拠月</param>
        /// <param name="yardstickRevision">見積根拠発注者リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">見積根拠発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">見積根拠基準書区分コード</param>
        /// <returns>見積条件配置情報</returns>
        public List<YardstickConditionDeploymentDBEntity> Select(string yardstickYear, string yardstickMonth,
            Int16 yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // The five WHERE keys pick out a group of rows, not a single row. Every YardstickCode
            // under that year, month, revision and category pair is returned, and with no Enabled
            // filter, disabled rows come back too.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            // Columns are selected without aliases, so Dapper fills the entity members whose names
            // equal these column names; a member with no matching column keeps its default value.
            sql.Append(" YCD.YardstickYear,");
            sql.Append(" YCD.YardstickMonth,");
            sql.Append(" YCD.YardstickRevision,");
            sql.Append(" YCD.YardstickOrdererCategoryCode,");
            sql.Append(" YCD.YardstickStandardCategoryCode,");
            sql.Append(" YCD.YardstickCode,");
            sql.Append(" YCD.TargetPriceTableCode,");
            sql.Append(" YCD.TargetPriceTableType,");
            sql.Append(" YCD.TargetConditionCode,");
            sql.Append(" YCD.TargetConditionItemCode,");
            sql.Append(" YCD.TextInputValue,");
            sql.Append(" YCD.BasicUnitPriceCode,");
            sql.Append(" YCD.Name,");
            sql.Append(" YCD.StandardName,");
            sql.Append(" YCD.Unit,");
            sql.Append(" YCD.Quantity,");
            sql.Append(" YCD.UnitPrice,");
            sql.Append(" YCD.Enabled,");
            sql.Append(" YCD.UpdateUserCode,");
            sql.Append(" YCD.UpdateTimestamp");
            sql.Append(" FROM M_YardstickConditionDeployments YCD");
            sql.Append(" WHERE YCD.YardstickYear = @YardstickYear");
            sql.Append(" AND YCD.YardstickMonth = @YardstickMonth");
            sql.Append(" AND YCD.YardstickRevision = @YardstickRevision");
            sql.Append(" AND YCD.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YCD.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");

            // Each property name must equal a placeholder after the @ sign, because Dapper binds
            // parameters by name; the order of the properties does not matter.
            object param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };
            // Query maps each result row to one entity and ToList gathers them. When no row
            // matches, the result is an empty list rather than null, and with no ORDER BY the row
            // order is not fixed.
            return Connection.Query<YardstickConditionDeploymentDBEntity>(sql.ToString(), param).ToList();

        }


        /// <summary>
        /// 見積条件配置情報 Insert
        /// </summary>
        /// <param name="entity">見積条件配置情報 Entity</param>
        /// <returns>影響行数</returns>
        public int Insert(YardstickConditionDeploymentDBEntity entity)
        {
            // The INSERT has no column list, so the twenty values below are bound by position.
            // They must follow the table's column order exactly and match its column count, or the
            // statement fails or writes values into the wrong columns.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditionDeployments");
            sql.Append(" VALUES (");
            sql.Append(" @YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @TargetPriceTableCode,");
            sql.Append(" @TargetPriceTableType,");
            sql.Append(" @TargetConditionCode,");
            sql.Append(" @TargetConditionItemCode,");
            sql.Append(" @TextInputValue,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @Name,");
            sql.Append(" @StandardName,");
            sql.Append(" @Unit,");
            sql.Append(" @Quantity,");
            sql.Append(" @UnitPrice,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // Enabled, UpdateUserCode and UpdateTimestamp are stored exactly as the caller set
            // them on the entity; nothing here fills them in or stamps the time.
            object param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                TargetPriceTableCode = entity.TargetPriceTableCode,
                TargetPriceTableType = entity.TargetPriceTableType,
                TargetConditionCode = entity.TargetConditionCode,
                TargetConditionItemCode = entity.TargetConditionItemCode,
                TextInputValue = entity.TextInputValue,
                BasicUnitPriceCode = entity.BasicUnitPriceCode,
                Name = entity.Name,
                StandardName = entity.StandardName,
                Unit = entity.Unit,
                Quantity = entity.Quantity,
                UnitPrice = entity.UnitPrice,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            // Execute returns the number of rows the INSERT affected, normally 1; a database error
            // surfaces as an exception from the driver rather than as 0.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 見積条件配置情報 Delete
        /// </summary>
        /// <param name="yardstickYear">見積根拠年</param>
        /// <param name="yardstickMonth">見積根拠月</param>
        /// <param name="yardstickRevision">見積根拠発注者リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">見積根拠発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">見積根拠基準書区分コード</param>
        /// <param name="yardstickCode">見積根拠コード</param>
        /// <returns>影響行数</returns>
        public int Delete(string yardstickYear, string yardstickMonth, Int16 yardstickRevision,
            string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            // Adding YardstickCode to the five Select keys clears every deployment row of that one
            // code within the group, while other codes in the same group are left in place.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_YardstickConditionDeployments");
            sql.Append(" WHERE YardstickYear = @YardstickYear");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND YardstickCode = @YardstickCode");
            object param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };
            // The return value is the count of deleted rows; 0 means nothing matched and is not
            // treated as an error here.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
