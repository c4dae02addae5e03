/*
 * Reads, adds and removes rows of M_YardstickUnitPriceTableConstitutionAggregates through Dapper
 * over a MySqlConnection, passing every caller value as a named parameter. Select returns all rows
 * of one set identified by year, month, revision, orderer category code and standard category
 * code, across every YardstickCode. Insert writes one entity, storing its Enabled flag, update
 * user code and timestamp exactly as the caller set them. Delete is narrower than Select because
 * it also takes a YardstickCode, so it removes only that code's rows within the set.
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
    /// <summary>
    /// 仕様内訳表構成集約テーブル用Daoクラス。
    /// </summary>
    public class YardstickUnitPriceTableConstitutionAggregateDao : BaseDao
    {
        /// <summary>
        /// The connection is handed to the base class, and every statement below runs through its
        /// Connection member without opening or closing it here.
        /// </summary>
        public YardstickUnitPriceTableConstitutionAggregateDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 仕様内訳表構成集約を全件取得する。
        /// </summary>
        /// <param name="yardstickYear">仕様年</param>
        /// <param name="yardstickMonth">仕様月</param>
        /// <param name="yardstickRevision">仕様改訂番号</param>
        /// <param name="yardstickOrdererCategoryCode">仕様発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">仕様基準区分コード</param>
        /// <returns>仕様内訳表構成集約リスト</returns>
        public List<YardstickUnitPriceTableConstitutionAggregateDBEntity> Select(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Each column is aliased to the property name of
            // YardstickUnitPriceTableConstitutionAggregateDBEntity, so that Dapper can map it by
            // name. A column whose alias matches no property is skipped, and that property keeps
            // its default.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYUPTCA.YardstickYear AS YardstickYear,");
            sql.Append(" MYUPTCA.YardstickMonth AS YardstickMonth,");
            sql.Append(" MYUPTCA.YardstickRevision AS YardstickRevision,");
            sql.Append(" MYUPTCA.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sql.Append(" MYUPTCA.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sql.Append(" MYUPTCA.YardstickCode AS YardstickCode,");
            sql.Append(" MYUPTCA.ConstitutionAggregateSequence AS ConstitutionAggregateSequence,");
            sql.Append(" MYUPTCA.ConstitutionSequence AS ConstitutionSequence,");
            sql.Append(" MYUPTCA.Enabled AS Enabled,");
            sql.Append(" MYUPTCA.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MYUPTCA.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_YardstickUnitPriceTableConstitutionAggregates MYUPTCA");
            // All five values must match. Enabled is not filtered, so disabled rows are returned
            // too, and with no ORDER BY the row order is not fixed.
            sql.Append(" WHERE MYUPTCA.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND MYUPTCA.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MYUPTCA.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MYUPTCA.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MYUPTCA.YardstickYear = @YardstickYear");

            // Property names must equal the @ placeholders in the WHERE clause, because Dapper
            // binds by name.
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // When no rows match, the result is an empty list rather than null.
            return Connection.Query<YardstickUnitPriceTableConstitutionAggregateDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 仕様内訳表構成集約を登録する。
        /// </summary>
        /// <param name="entity">仕様内訳表構成集約</param>
        /// <returns>成功件数</returns>
        public int Insert(YardstickUnitPriceTableConstitutionAggregateDBEntity entity)
        {
            // The eleven values fill the table's columns by position because no column list is
            // given. Their order must match the table's column order, which is the same sequence
            // Select lists.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutionAggregates");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConstitutionAggregateSequence,");
            sql.Append(" @ConstitutionSequence,");
            // The statement does not generate Enabled, UpdateUserCode or UpdateTimestamp. Whatever
            // the entity holds, including unset defaults, is stored.
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            // Dapper takes each @ value from the entity property of the same name and returns the
            // affected row count, 1 for a successful insert.
            return Connection.Execute(sql.ToString(), entity);
        }

        /// <summary>
        /// 仕様内訳表構成集約を削除する。
        /// </summary>
        /// <param name="yardstickYear">仕様年</param>
        /// <param name="yardstickMonth">仕様月</param>
        /// <param name="yardstickRevision">仕様改訂番号</param>
        /// <param name="yardstickOrdererCategoryCode">仕様発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">仕様基準区分コード</param>
        /// <param name="yardstickCode">仕様コード</param>
        /// <returns>成功件数</returns>
        public int Delete(string yardstickYear, string yardstickMonth, short yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            // Adding YardstickCode to the five set values limits the delete to one code. Rows of
            // other codes in the same set, and rows of other sets with the same code, are left
            // alone.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_YardstickUnitPriceTableConstitutionAggregates");
            sql.Append(" WHERE YardstickCode = @YardstickCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickYear = @YardstickYear");

            // There are six properties here, one for each placeholder in the WHERE clause,
            // including YardstickCode, which Select does not use.
            var param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };

            // Returns the number of rows removed, which is 0 when no row matched all six values.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
