/*
 * Reads, fills and removes rows of M_MachineLossDetails for the same four-part key used by
 * MachineLossDao: year, month, revision and loss category code. Each row also carries
 * MachineLossCode and MachineLossSequence plus many cost, rate and fuel figures. Select reads
 * enabled rows with a hand-built query. InsertFromERAMachineLossDetails hands a target key and an
 * ERA source key to a stored procedure that creates the rows. Delete clears the whole key with no
 * regard to Enabled. Parameters are bound by name throughout, so member names must stay identical
 * to the placeholders and procedure parameters.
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
    /// 機械損失明細Dao
    /// </summary>
    public class MachineLossDetailDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続オブジェクト</param>
        public MachineLossDetailDao(MySqlConnection connection) : base(connection)
        {
        }

        #endregion

        #region パブリック属性

        #region INTERNAL属性

        /// <summary>
        /// SELECT機械損失明細
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <returns>機械損失明細情報Entityリスト</returns>
        public List<MachineLossDetailDBEntity> Select(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode)
        {
            // The query is assembled piece by piece, and every piece after the first begins with a
            // space. A new column line needs that leading space and a trailing comma unless it is
            // the last column before FROM.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MMLD.MachineLossYear AS MachineLossYear,");
            sb.Append(" MMLD.MachineLossMonth AS MachineLossMonth,");
            sb.Append(" MMLD.MachineLossRevision AS MachineLossRevision,");
            sb.Append(" MMLD.MachineLossCategoryCode AS MachineLossCategoryCode,");
            sb.Append(" MMLD.MachineLossCode AS MachineLossCode,");
            // MachineLossCode and MachineLossSequence sit next to the four key columns, so a
            // detail row can be matched to a MachineLossDao row with the same key and
            // MachineLossCode.
            sb.Append(" MMLD.MachineLossSequence AS MachineLossSequence,");
            sb.Append(" MMLD.RowName AS RowName,");
            // The figures from here to FuelConsumption are read exactly as stored. This method
            // computes nothing, so values such as RunningLoss or CommonUseConversionLoss must
            // already be in the table. Dapper maps each figure to the property named by its alias.
            sb.Append(" MMLD.EngineOutput AS EngineOutput,");
            sb.Append(" MMLD.MachineWeight AS MachineWeight,");
            sb.Append(" MMLD.BasePrice AS BasePrice,");
            sb.Append(" MMLD.StandardUseYears AS StandardUseYears,");
            sb.Append(" MMLD.StandardRunningTime AS StandardRunningTime,");
            sb.Append(" MMLD.StandardRunningDate AS StandardRunningDate,");
            sb.Append(" MMLD.StandardCommonUseDate AS StandardCommonUseDate,");
            sb.Append(" MMLD.MaintenanceRepairCostRate AS MaintenanceRepairCostRate,");
            sb.Append(" MMLD.MaintenanceRepairCostRatePeriodic AS MaintenanceRepairCostRatePeriodic,");
            sb.Append(" MMLD.MaintenanceRepairCostRateOnSite AS MaintenanceRepairCostRateOnSite,");
            sb.Append(" MMLD.AnnualControlCostRate AS AnnualControlCostRate,");
            sb.Append(" MMLD.MachineRelicRate AS MachineRelicRate,");
            sb.Append(" MMLD.LossRateExponentiation AS LossRateExponentiation,");
            sb.Append(" MMLD.UsageType AS UsageType,");
            sb.Append(" MMLD.RunningLossRate AS RunningLossRate,");
            sb.Append(" MMLD.RunningLoss AS RunningLoss,");
            sb.Append(" MMLD.CommonUseLossRate AS CommonUseLossRate,");
            sb.Append(" MMLD.CommonUseLoss AS CommonUseLoss,");
            sb.Append(" MMLD.RunningConversionLossRate AS RunningConversionLossRate,");
            sb.Append(" MMLD.RunningConversionLoss AS RunningConversionLoss,");
            sb.Append(" MMLD.CommonUseConversionLossRate AS CommonUseConversionLossRate,");
            sb.Append(" MMLD.CommonUseConversionLoss AS CommonUseConversionLoss,");
            sb.Append(" MMLD.OnSiteRepairCostHour AS OnSiteRepairCostHour,");
            sb.Append(" MMLD.RunningPreDay AS RunningPreDay,");
            sb.Append(" MMLD.CommonUsePreDay AS CommonUsePreDay,");
            sb.Append(" MMLD.FuelConsumptionRate AS FuelConsumptionRate,");
            sb.Append(" MMLD.FuelType AS FuelType,");
            sb.Append(" MMLD.FuelConsumption AS FuelConsumption,");
            sb.Append(" MMLD.Enabled AS Enabled,");
            sb.Append(" MMLD.UpdateUserCode AS UpdateUserCode,");
            // UpdateTimestamp is the last column and has no trailing comma. A column added after
            // it must put a comma back on this line first.
            sb.Append(" MMLD.UpdateTimestamp AS UpdateTimestamp");
            sb.Append(" FROM M_MachineLossDetails MMLD");
            // Only enabled rows are read. The key conditions are the same four used by Delete, so
            // Select after Delete on the same key returns an empty list.
            sb.Append(" WHERE MMLD.Enabled = True");
            sb.Append(" AND MMLD.MachineLossCategoryCode = @MachineLossCategoryCode");
            sb.Append(" AND MMLD.MachineLossRevision = @MachineLossRevision");
            sb.Append(" AND MMLD.MachineLossMonth = @MachineLossMonth");
            sb.Append(" AND MMLD.MachineLossYear = @MachineLossYear");

            // The revision is sent as a short. Year, month and category code are sent as strings
            // and compared as text in SQL.
            var parameters = new
            {
                MachineLossYear = machineLossYear,
                MachineLossMonth = machineLossMonth,
                MachineLossRevision = machineLossRevision,
                MachineLossCategoryCode = machineLossCategoryCode
            };

            // Dapper returns one MachineLossDetailDBEntity per row, and ToList puts them into a
            // List. No match yields an empty list.
            return this.Connection.Query<MachineLossDetailDBEntity>(sb.ToString(), parameters).ToList();
        }

        #endregion

        #region EXTERNAL属性

        /// <summary>
        /// INSERT機械損失明細情報(ERAMachineLossDetailsから)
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
        public int InsertFromERAMachineLossDetails(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode, string eraMachineLossYear, string eraMachineLossMonth, short eraMachineLossRevision, string eraMachineLossDistrictCode, int updateUserCode, System.DateTime updateTimestamp)
        {
            // The procedure takes the target key under which the new detail rows are written, the
            // ERA source key (year, month, revision, district code), and the audit values. The
            // argument order in the signature matches the member order below.
            var procedureName = "InsertMachineLossDetailsFromERAMachineLossDetails";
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
            // The procedure runs with a 1000-second timeout instead of the default, so a large
            // copy is not cut off early. The result is the affected-row count the driver reports
            // for the procedure call.
            return this.Connection.Execute(procedureName, parameters, commandTimeout : 1000, commandType: CommandType.StoredProcedure);
        }

        #endregion

        #region DELETE機械損失明細

        /// <summary>
        /// DELETE機械損失明細情報
        /// </summary>
        /// <param name="machineLossYear">機械損失集計年</param>
        /// <param name="machineLossMonth">機械損失集計月</param>
        /// <param name="machineLossRevision">機械損失改訂番号</param>
        /// <param name="machineLossCategoryCode">機械損失カテゴリコード</param>
        /// <returns>影響を受けた行数(0以上：正常, -1：エラー)</returns>
        public int Delete(string machineLossYear, string machineLossMonth, short machineLossRevision, string machineLossCategoryCode)
        {
            var sb = new StringBuilder();
            // All detail rows under the key are removed whether enabled or not. MachineLossCode
            // and MachineLossSequence are not part of the condition, so single detail rows cannot
            // be deleted here.
            sb.Append("DELETE FROM M_MachineLossDetails");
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
            // Execute returns the number of deleted rows, which is 0 when the key has no rows.
            return this.Connection.Execute(sb.ToString(), parameters);
        }
        #endregion

        #endregion
    }
}
