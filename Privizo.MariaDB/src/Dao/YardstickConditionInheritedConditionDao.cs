/*
 * Reads, adds and removes rows of M_YardstickConditionInheritedConditions with Dapper over the
 * connection given to the base class. Each row holds, for one YardstickCode, a ConditionCode and
 * ConditionItemCode together with an inherited price table type and code and an inherited
 * condition and item code. Select returns all such rows for one year, month, revision, orderer
 * category and standard category. Insert writes a single row, and Delete clears every row of one
 * YardstickCode inside that group.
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
    /// 見積条件引継条件情報 Dao
    /// </summary>
    public class YardstickConditionInheritedConditionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlConnection</param>
        public YardstickConditionInheritedConditionDao(MySqlConnection connection) : base(connection)
        {

        }

        /// <summary>
        /// 見積条件引継条件情報取得
        /// </summary>
        /// <param name="yardstickYear">見積根拠年</param>
        /// <param name="yardstickMonth">見積根拠月</param>
        /// <param name="yardstickRevision">見積根拠発注者リビジョン</param>
        ///  <param name="yardstickOrdererCategoryCode">見積根拠発注者区分コード</param>
        ///  <param name="yardstickStandardCategoryCode">見積根拠基準書区分コード</param>
        /// <returns>YardstickCondition情報</returns>
        public List<YardstickConditionInheritedConditionDBEntity> Select(string yardstickYear, string yardstickMonth,
            Int16 yardstickRevision,
            string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // The aliases repeat each column's own name, so Dapper fills the entity members of
            // those names; with no ORDER BY, row order is not fixed.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYCIC.YardstickYear AS YardstickYear,");
            sql.Append(" MYCIC.YardstickMonth AS YardstickMonth,");
            sql.Append(" MYCIC.YardstickRevision AS YardstickRevision,");
            sql.Append(" MYCIC.YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            sql.Append(" MYCIC.YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            sql.Append(" MYCIC.YardstickCode AS YardstickCode,");
            sql.Append(" MYCIC.ConditionCode AS ConditionCode,");
            sql.Append(" MYCIC.ConditionItemCode AS ConditionItemCode,");
            sql.Append(" MYCIC.InheritedPriceTableType AS InheritedPriceTableType,");
            sql.Append(" MYCIC.InheritedPriceTableCode AS InheritedPriceTableCode,");
            sql.Append(" MYCIC.InheritedConditionCode AS InheritedConditionCode,");
            sql.Append(" MYCIC.InheritedConditionItemCode AS InheritedConditionItemCode,");
            sql.Append(" MYCIC.Enabled AS Enabled,");
            sql.Append(" MYCIC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MYCIC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_YardstickConditionInheritedConditions MYCIC");
            // Only the five group keys filter rows, so every YardstickCode and both enabled and
            // disabled rows of the group are returned; an empty group yields an empty list.
            sql.Append(" WHERE MYCIC.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND MYCIC.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND MYCIC.YardstickRevision = @YardstickRevision");
            sql.Append(" AND MYCIC.YardstickMonth = @YardstickMonth");
            sql.Append(" AND MYCIC.YardstickYear = @YardstickYear");
            // Anonymous-object property names must equal the placeholder names for Dapper to bind
            // them; the property order is irrelevant.
            object param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // ToList gathers every mapped row into one List before returning, one entity per row.
            return Connection.Query<YardstickConditionInheritedConditionDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 見積条件引継条件情報 Insert
        /// </summary>
        /// <param name="entity">見積条件引継条件情報 Entity</param>
        /// <returns>影響行数</returns>
        public int Insert(YardstickConditionInheritedConditionDBEntity entity)
        {
            // With no column list, the fifteen values are matched to the table's columns by
            // position, so they must keep its column order. InheritedPriceTableType precedes
            // InheritedPriceTableCode here, the same order the Select uses.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditionInheritedConditions");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @InheritedPriceTableType,");
            sql.Append(" @InheritedPriceTableCode,");
            sql.Append(" @InheritedConditionCode,");
            sql.Append(" @InheritedConditionItemCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // Every value, including Enabled and the update user and timestamp, is written exactly
            // as set on the entity; nothing is defaulted here.
            object param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                ConditionCode = entity.ConditionCode,
                ConditionItemCode = entity.ConditionItemCode,
                InheritedPriceTableType = entity.InheritedPriceTableType,
                InheritedPriceTableCode = entity.InheritedPriceTableCode,
                InheritedConditionCode = entity.InheritedConditionCode,
                InheritedConditionItemCode = entity.InheritedConditionItemCode,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            // Returns the count of inserted rows, normally 1; database errors surface as
            // exceptions.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 見積条件引継条件情報 Delete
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
            // Because ConditionCode and ConditionItemCode are not in the WHERE clause, this
            // deletes every inherited condition row of the code, not a single mapping.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_YardstickConditionInheritedConditions");
            sql.Append(" WHERE YardstickCode = @YardstickCode");
            sql.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickYear = @YardstickYear");
            object param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };
            // Returns the number of rows removed; 0 means the code had none and is not treated as
            // a failure here.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
