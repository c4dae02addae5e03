/*
 * Reads, adds and removes rows of M_YardstickConditionInputValues with Dapper over the connection
 * given to the base class. Each row carries, per YardstickCode, ConditionCode and Node, three
 * formula columns for a default input value, a placeholder value and an input check. These
 * formulas are stored and returned as text and are not evaluated in this class. Select loads a
 * whole group keyed by year, month, revision, orderer category and standard category; Insert adds
 * one row; Delete clears one YardstickCode within a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 見積条件入力値情報 Dao
    /// </summary>
    public class YardstickConditionInputValueDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySqlConnection</param>
        public YardstickConditionInputValueDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 見積条件入力値情報取得
        /// </summary>
        /// <param name="yardstickYear">見積根拠年</param>
        /// <param name="yardstickMonth">見積根拠月</param>
        /// <param name="yardstickRevision">見積根拠発注者リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">見積根拠発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">見積根拠基準書区分コード</param>
        /// <returns>見積条件入力値情報</returns>
        public List<YardstickConditionInputValueDBEntity> Select(string yardstickYear, string yardstickMonth,
            Int16 yardstickRevision, string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode)
        {
            // Columns are named without a table alias or AS, and Dapper still maps each one by
            // column name onto the entity member of the same name.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" YardstickYear,");
            sql.Append(" YardstickMonth,");
            sql.Append(" YardstickRevision,");
            sql.Append(" YardstickOrdererCategoryCode,");
            sql.Append(" YardstickStandardCategoryCode,");
            sql.Append(" YardstickCode,");
            sql.Append(" ConditionCode,");
            sql.Append(" Node,");
            sql.Append(" DefaultInputValueFormula,");
            sql.Append(" PlaceHolderValueFormula,");
            sql.Append(" InputCheckFormula,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_YardstickConditionInputValues");
            // Filtering uses only the five group keys, so all YardstickCodes, ConditionCodes and
            // Nodes of the group come back, disabled rows included and in no fixed order.
            sql.Append(" WHERE YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sql.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sql.Append(" AND YardstickRevision = @YardstickRevision");
            sql.Append(" AND YardstickMonth = @YardstickMonth");
            sql.Append(" AND YardstickYear = @YardstickYear");
            
            // The anonymous object's property names must equal the @ placeholders, since Dapper
            // binds by name, not position.
            object param = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // Returns an empty list, not null, when the group has no rows.
            return Connection.Query<YardstickConditionInputValueDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// 見積条件入力値情報 Insert
        /// </summary>
        /// <param name="entity">見積条件入力値情報 Entity</param>
        /// <returns>影響行数</returns>
        public int Insert(YardstickConditionInputValueDBEntity entity)
        {
            // The fourteen values are bound by position to the table's columns because no column
            // list is given. Adding or reordering a table column means changing this list to
            // match.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickConditionInputValues");
            sql.Append(" VALUES ");
            sql.Append("(@YardstickYear,");
            sql.Append(" @YardstickMonth,");
            sql.Append(" @YardstickRevision,");
            sql.Append(" @YardstickOrdererCategoryCode,");
            sql.Append(" @YardstickStandardCategoryCode,");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @Node,");
            sql.Append(" @DefaultInputValueFormula,");
            sql.Append(" @PlaceHolderValueFormula,");
            sql.Append(" @InputCheckFormula,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            // The formulas, Enabled and the update fields are stored exactly as the entity holds
            // them.
            object param = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                ConditionCode = entity.ConditionCode,
                Node = entity.Node,
                DefaultInputValueFormula = entity.DefaultInputValueFormula,
                PlaceHolderValueFormula = entity.PlaceHolderValueFormula,
                InputCheckFormula = entity.InputCheckFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };
            // Returns the affected row count, normally 1; database errors surface as exceptions.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 見積条件入力値情報 Delete
        /// </summary>
        /// <param name="yardstickYear">見積根拠年</param>
        /// <param name="yardstickMonth">見積根拠月</param>
        /// <param name="yardstickRevision">見積根拠 発注者リビジョン</param>
        /// <param name="yardstickOrdererCategoryCode">見積根拠 発注者区分コード</param>
        /// <param name="yardstickStandardCategoryCode">見積根拠 基準書区分コード</param>
        /// <param name="yardstickCode">見積根拠コード</param>
        /// <returns>影響行数</returns>
        public int Delete(string yardstickYear, string yardstickMonth, Int16 yardstickRevision,
            string yardstickOrdererCategoryCode, string yardstickStandardCategoryCode, string yardstickCode)
        {
            // Because ConditionCode and Node are not in the WHERE clause, every input value row of
            // the YardstickCode is removed, not just one condition or node.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_YardstickConditionInputValues");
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
            // Returns the number of rows deleted, which is 0 when nothing matched.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
