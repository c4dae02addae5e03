/*
 * Provides the data access for the C_BasicUnitPricesToCorrections table, with a read, an insert
 * and a delete, each run through Dapper on the MySqlConnection inherited from BaseDao. Select and
 * Delete address the same group of rows by one key set: year, month, revision and category code. A
 * caller can replace a group by calling Delete with those four keys and then calling Insert once
 * for each row. No method opens or passes a transaction, so any atomicity across these calls has
 * to come from the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基礎単価別修正率ダオ
    /// </summary>
    public sealed class BasicUnitPriceToCorrectionDao : BaseDao
    {
        /// <summary>
        /// Hands the connection to BaseDao; every statement in this class runs on the Connection
        /// member that the base exposes.
        /// </summary>
        public BasicUnitPriceToCorrectionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// データ検索
        /// </summary>
        /// <param name="basicUnitPriceYear">基礎単価年</param>
        /// <param name="basicUnitPriceMonth">基礎単価月</param>
        /// <param name="basicUnitPriceRevision">基礎単価修正版数</param>
        /// <param name="basicUnitPriceCategoryCode">基礎単価区分コード</param>
        /// <returns>基礎単価別修正率リスト</returns>
        public List<BasicUnitPriceToCorrectionDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth,
            short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            // The statement is built from fragments that each start with a space, so the appended
            // pieces never run together into one token.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            // Each AS alias repeats the entity property name, and Dapper maps columns to
            // properties by that name; renaming an alias silently leaves the property at its
            // default.
            sql.Append(" MBUPTC.BasicUnitPriceYear AS BasicUnitPriceYear,");
            sql.Append(" MBUPTC.BasicUnitPriceMonth AS BasicUnitPriceMonth,");
            sql.Append(" MBUPTC.BasicUnitPriceRevision AS BasicUnitPriceRevision,");
            sql.Append(" MBUPTC.BasicUnitPriceCategoryCode AS BasicUnitPriceCategoryCode,");
            sql.Append(" MBUPTC.BasicUnitPriceCode AS BasicUnitPriceCode,");
            sql.Append(" MBUPTC.CorrectionCode AS CorrectionCode,");
            sql.Append(" MBUPTC.DefaultSetting AS DefaultSetting,");
            sql.Append(" MBUPTC.DefaultSettingValue AS DefaultSettingValue,");
            sql.Append(" MBUPTC.DefaultInvalidSetting AS DefaultInvalidSetting");
            sql.Append(" FROM C_BasicUnitPricesToCorrections MBUPTC");
            // All four filters must match, so a row with a matching year and month but another
            // revision or category code is never returned.
            sql.Append(" WHERE MBUPTC.BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");
            sql.Append(" AND MBUPTC.BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND MBUPTC.BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND MBUPTC.BasicUnitPriceYear = @BasicUnitPriceYear");

            // The anonymous object's property names must equal the @ placeholders in the SQL,
            // because Dapper binds parameters by name.
            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
            };

            // ToList materialises the rows before returning; when nothing matches, the caller gets
            // an empty list, not null.
            return Connection.Query<BasicUnitPriceToCorrectionDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="entity">基礎単価別修正率DBエンティティ</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(BasicUnitPriceToCorrectionDBEntity entity)
        {
            var sql = new StringBuilder();

            // Without a column list, the nine values fill the table's columns in declared order,
            // so the placeholder order must follow the table definition exactly.
            sql.Append("INSERT INTO C_BasicUnitPricesToCorrections");
            sql.Append(" VALUES(");
            sql.Append(" @BasicUnitPriceYear,");
            sql.Append(" @BasicUnitPriceMonth,");
            sql.Append(" @BasicUnitPriceRevision,");
            sql.Append(" @BasicUnitPriceCategoryCode,");
            sql.Append(" @BasicUnitPriceCode,");
            sql.Append(" @CorrectionCode,");
            sql.Append(" @DefaultSetting,");
            sql.Append(" @DefaultSettingValue,");
            sql.Append(" @DefaultInvalidSetting)");

            // Copies every entity property into a parameter object whose names match the nine
            // placeholders above.
            var param = new
            {
                BasicUnitPriceYear = entity.BasicUnitPriceYear,
                BasicUnitPriceMonth = entity.BasicUnitPriceMonth,
                BasicUnitPriceRevision = entity.BasicUnitPriceRevision,
                BasicUnitPriceCategoryCode = entity.BasicUnitPriceCategoryCode,
                BasicUnitPriceCode = entity.BasicUnitPriceCode,
                CorrectionCode = entity.CorrectionCode,
                DefaultSetting = entity.DefaultSetting,
                DefaultSettingValue = entity.DefaultSettingValue,
                DefaultInvalidSetting = entity.DefaultInvalidSetting
            };

            // Returns Dapper's affected-row count, which is 1 for a single inserted row.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="basicUnitPriceYear">基礎単価年</param>
        /// <param name="basicUnitPriceMonth">基礎単価月</param>
        /// <param name="basicUnitPriceRevision">基礎単価修正版数</param>
        /// <param name="basicUnitPriceCategoryCode">基礎単価区分コード</param>
        /// <returns>影響を受けた行数</returns>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth,
            short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            var sql = new StringBuilder();

            // Deletes every row of the year, month, revision and category group, covering all
            // basic unit price codes and correction codes in it.
            sql.Append("DELETE FROM C_BasicUnitPricesToCorrections");
            sql.Append(" WHERE BasicUnitPriceYear = @BasicUnitPriceYear");
            sql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode");

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
            };

            // Returns the number of rows removed, which is 0 when the group has no rows.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
