/*
 * Reads, fills and removes rows of M_MachineLosses for one key made of year, month, revision and
 * category code, over the MySqlConnection held by the base class. Select returns only rows whose
 * Enabled is true, while Delete removes every row under the key whatever its Enabled value.
 * InsertFromERAMachineLosses copies no rows in C#. It passes a target key and a separate ERA
 * source key to a stored procedure that writes the rows. Every method binds its values by name, so
 * each anonymous-object member must match an @ placeholder or a procedure parameter exactly.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 機械損失Dao
    /// </summary>
    public class MachineLossDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続オブジェクト</param>
        public MachineLossDao(MySqlConnection connection) : base(connection)
        {
        }

        #endregion

        #region パブリック属性

        #region INTERNAL属性

        /// <summary>
        /// SELECT機械損失
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <returns>機械損失情報Entityリスト</returns>
        public List<MachineLossDBEntity> Select(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode)
        {
            // Each column is aliased to its own name because Dapper fills MachineLossDBEntity by
            // matching result column names to property names. A column that gets no matching alias
            // leaves its property at the default value.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MML.MachineLossYear AS MachineLossYear,");
            sb.Append(" MML.MachineLossMonth AS MachineLossMonth,");
            sb.Append(" MML.MachineLossRevision AS MachineLossRevision,");
            sb.Append(" MML.MachineLossCategoryCode AS MachineLossCategoryCode,");
            sb.Append(" MML.MachineLossCode AS MachineLossCode,");
            sb.Append(" MML.MachineLossName AS MachineLossName,");
            sb.Append(" MML.MachineLossStandardName AS MachineLossStandardName,");
            sb.Append(" MML.DisplayOrder AS DisplayOrder,");
            sb.Append(" MML.Enabled AS Enabled,");
            sb.Append(" MML.UpdateUserCode AS UpdateUserCode,");
            sb.Append(" MML.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_MachineLosses MML");
            // Only enabled rows come back. The order of the AND conditions does not affect the
            // result, and with no ORDER BY the list order is whatever the database returns.
            sb.Append(" WHERE MML.Enabled = True");
            sb.Append(" AND MML.MachineLossCategoryCode = @MachineLossCategoryCode");
            sb.Append(" AND MML.MachineLossRevision = @MachineLossRevision");
            sb.Append(" AND MML.MachineLossMonth = @MachineLossMonth");
            sb.Append(" AND MML.MachineLossYear = @MachineLossYear");

            // Dapper binds each member to the @ placeholder of the same name. The revision goes as
            // a short and the other three values go as strings.
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode
            };

            // ToList materializes the rows into a List. A key with no enabled rows gives an empty
            // list, not null.
            return this.Connection.Query<MachineLossDBEntity>(sb.ToString(), parameters).ToList();
        }

        #endregion

        #region EXTERNAL属性

        /// <summary>
        /// INSERT機械損失情報(ERAMachineLossesから)
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <param name="eraMachineLossYear">年度機械損失集計年</param>
        /// <param name="eraMachineLossMonth">年度機械損失集計月</param>
        /// <param name="eraMachineLossRevision">年度機械損失改訂番号</param>
        /// <param name="eraMachineLossDistrictCode">年度機械損失地区コード</param>
        /// <param name="updateUserCode">更新ユーザコード</param>
        /// <param name="updateTimestamp">更新日</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int InsertFromERAMachineLosses(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode, string eraMachineLossYear, string eraMachineLossMonth, short eraMachineLossRevision, string eraMachineLossDistrictCode, int updateUserCode, System.DateTime updateTimestamp)
        {
            // The procedure receives the target key (year, month, revision, category), then the
            // source key (ERA year, month, revision and district code), then the audit user and
            // timestamp written on the new rows.
            var procedureName = "InsertMachineLossesFromERAMachineLosses";
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode,
                ERAMachineLossYear = eraMachineLossYear,
                ERAMachineLossMonth = eraMachineLossMonth,
                ERAMachineLossRevision = eraMachineLossRevision,
                ERAMachineLossDistrictCode = eraMachineLossDistrictCode,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp,
            };
            // With CommandType.StoredProcedure, Dapper sends the name as the command and the
            // members as named parameters, so they must match the procedure's parameter names. The
            // 1000-second timeout gives a long copy room to finish before the command is
            // cancelled.
            return this.Connection.Execute(procedureName, parameters, commandTimeout: 1000, commandType: CommandType.StoredProcedure);
        }

        #endregion

        #region DELETE機械損失

        /// <summary>
        /// DELETE機械損失情報
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int Delete(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode)
        {
            var sb = new StringBuilder();
            // There is no Enabled condition, so disabled rows under the key are deleted along with
            // enabled ones. A key with no rows deletes nothing and returns 0.
            sb.Append("DELETE FROM M_MachineLosses");
            sb.Append(" WHERE MachineLossCategoryCode = @MachineLossCategoryCode");
            sb.Append(" AND MachineLossRevision = @MachineLossRevision");
            sb.Append(" AND MachineLossMonth = @MachineLossMonth");
            sb.Append(" AND MachineLossYear = @MachineLossYear");

            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode
            };
            return this.Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #endregion
    }
}
