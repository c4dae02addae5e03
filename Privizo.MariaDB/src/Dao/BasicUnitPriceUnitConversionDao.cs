/*
 * Handles M_BasicUnitPriceUnitConversions, where each row is keyed by year, month, revision and
 * category code, plus a basic unit price code and a unit sequence. Select returns only the rows
 * whose Enabled flag is true. Delete removes every row of the group whatever its flag. Insert
 * binds the entity object directly as Dapper's parameter source and sets the last column from the
 * server clock.
 */
using System.Collections.Generic;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using Dapper;
using MySql.Data.MySqlClient;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 基礎単価単位変換ダオ
    /// </summary>
    public sealed class BasicUnitPriceUnitConversionDao : BaseDao
    {
        /// <summary>
        /// Hands the connection to BaseDao, whose Connection member runs every statement below.
        /// </summary>
        public BasicUnitPriceUnitConversionDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// データ検索
        /// </summary>
        /// <param name="basicUnitPriceYear">基礎単価年</param>
        /// <param name="basicUnitPriceMonth">基礎単価月</param>
        /// <param name="basicUnitPriceRevision">基礎単価修正版数</param>
        /// <param name="basicUnitPriceCategoryCode">基礎単価区分コード</param>
        /// <returns>基礎単価単位コンバージョンリスト</returns>
        public IEnumerable<BasicUnitPriceUnitConversionDBEntity> Select(string basicUnitPriceYear, string basicUnitPriceMonth,
            short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            // SELECT * relies on Dapper matching each returned column name to a property of
            // BasicUnitPriceUnitConversionDBEntity; a column with no matching property is skipped.
            // The Enabled = True condition leaves out disabled rows, unlike Delete.
            string sql = @"
                SELECT
                 *
                 FROM M_BasicUnitPriceUnitConversions MBUPD
                 WHERE Enabled = True
                 AND BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode
                 AND BasicUnitPriceRevision = @BasicUnitPriceRevision
                 AND BasicUnitPriceMonth = @BasicUnitPriceMonth
                 AND BasicUnitPriceYear = @BasicUnitPriceYear
            ";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
            };

            // Returns Dapper's query result as IEnumerable without a ToList call, unlike the other
            // Select methods in this set.
            return Connection.Query<BasicUnitPriceUnitConversionDBEntity>(sql, param);
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="entity">基礎単価単位コンバージョンDBエンティティ</param>
        /// <returns>影響を受けた行数</returns>
        public int Insert(BasicUnitPriceUnitConversionDBEntity entity)
        {
            // Positional VALUES with no column list, so the twelve values must follow the table's
            // column order; the last one is NOW(), which stamps the server time instead of taking
            // a value from the entity.
            string sql = @"
                INSERT INTO M_BasicUnitPriceUnitConversions
                VALUES(
                 @BasicUnitPriceYear,
                 @BasicUnitPriceMonth,
                 @BasicUnitPriceRevision,
                 @BasicUnitPriceCategoryCode,
                 @BasicUnitPriceCode,
                 @BasicUnitPriceUnitSequence,
                 @Unit,
                 @Factor,
                 @RoundFormula,
                 @Enabled,
                 @UpdateUserCode,
                 NOW())
            ";

            // Dapper reads the @ parameters from the entity's properties by name, so each
            // placeholder above needs a property with the same name.
            return Connection.Execute(sql, entity);
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="basicUnitPriceYear">基礎単価年</param>
        /// <param name="basicUnitPriceMonth">基礎単価月</param>
        /// <param name="basicUnitPriceRevision">基礎単価修正版数</param>
        /// <param name="basicUnitPriceCategoryCode">基礎単価区分コード</param>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string basicUnitPriceCategoryCode)
        {
            // Removes the whole group, disabled rows included, which Select would not have shown.
            string sql = @"
                DELETE FROM M_BasicUnitPriceUnitConversions
                 WHERE BasicUnitPriceCategoryCode = @BasicUnitPriceCategoryCode
                 AND BasicUnitPriceRevision = @BasicUnitPriceRevision
                 AND BasicUnitPriceMonth = @BasicUnitPriceMonth
                 AND BasicUnitPriceYear = @BasicUnitPriceYear
            ";

            var param = new
            {
                BasicUnitPriceYear = basicUnitPriceYear,
                BasicUnitPriceMonth = basicUnitPriceMonth,
                BasicUnitPriceRevision = basicUnitPriceRevision,
                BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode
            };

            // Returns the number of rows removed, which is 0 when the group is empty.
            return Connection.Execute(sql, param);
        }
    }
}
