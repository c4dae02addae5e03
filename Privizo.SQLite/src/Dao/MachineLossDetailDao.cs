/*
 * Reads and bulk-inserts machine loss detail rows in M_MachineLossDetails. Each row is keyed by a
 * machine loss code and a sequence number and holds about thirty figures, such as engine output,
 * base price, usage years, repair and loss rates, and fuel data. Select returns the row for a code
 * and sequence, or null, and Insert writes a list of entities using the Transaction from BaseDao.
 * The SELECT aliases and the INSERT parameters use the names of the entity's properties, which is
 * how Dapper maps values in both directions.
 */
using Dapper;
using Privizo.SQLite.Dao.Bases;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.SQLite.Dao
{
    public class MachineLossDetailDao : BaseDao
    {
        public MachineLossDetailDao(SQLiteConnection connection) : base(connection)
        {
        }

        public MachineLossDetailDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 機械損料の明細を取得します
        /// </summary>
        /// <param name="machineLossCode">機械損料内訳コード</param>
        /// <param name="machineLossSequence">機械損料明細行</param>
        /// <returns>明細情報</returns>
        public MachineLossDetailDBEntity Select(string machineLossCode, short machineLossSequence)
        {
            var sql = new StringBuilder();
            // Each column is aliased to its bare column name so that Dapper maps it to the entity
            // property of that name. Any column added here needs a matching property on
            // MachineLossDetailDBEntity.
            sql.Append("SELECT");
            sql.Append(" MMLD.MachineLossCode AS MachineLossCode,");
            sql.Append(" MMLD.MachineLossSequence AS MachineLossSequence,");
            sql.Append(" MMLD.RowName AS RowName,");
            sql.Append(" MMLD.EngineOutput AS EngineOutput,");
            sql.Append(" MMLD.MachineWeight AS MachineWeight,");
            sql.Append(" MMLD.BasePrice AS BasePrice,");
            sql.Append(" MMLD.StandardUseYears AS StandardUseYears,");
            sql.Append(" MMLD.StandardRunningTime AS StandardRunningTime,");
            sql.Append(" MMLD.StandardRunningDate AS StandardRunningDate,");
            sql.Append(" MMLD.StandardCommonUseDate AS StandardCommonUseDate,");
            sql.Append(" MMLD.MaintenanceRepairCostRate AS MaintenanceRepairCostRate,");
            sql.Append(" MMLD.MaintenanceRepairCostRatePeriodic AS MaintenanceRepairCostRatePeriodic,");
            sql.Append(" MMLD.MaintenanceRepairCostRateOnSite AS MaintenanceRepairCostRateOnSite,");
            sql.Append(" MMLD.AnnualControlCostRate AS AnnualControlCostRate,");
            sql.Append(" MMLD.MachineRelicRate AS MachineRelicRate,");
            sql.Append(" MMLD.LossRateExponentiation AS LossRateExponentiation,");
            sql.Append(" MMLD.UsageType AS UsageType,");
            sql.Append(" MMLD.RunningLossRate AS RunningLossRate,");
            sql.Append(" MMLD.RunningLoss AS RunningLoss,");
            sql.Append(" MMLD.CommonUseLossRate AS CommonUseLossRate,");
            sql.Append(" MMLD.CommonUseLoss AS CommonUseLoss,");
            sql.Append(" MMLD.RunningConversionLossRate AS RunningConversionLossRate,");
            sql.Append(" MMLD.RunningConversionLoss AS RunningConversionLoss,");
            sql.Append(" MMLD.CommonUseConversionLossRate AS CommonUseConversionLossRate,");
            sql.Append(" MMLD.CommonUseConversionLoss AS CommonUseConversionLoss,");
            sql.Append(" MMLD.OnSiteRepairCostHour AS OnSiteRepairCostHour,");
            sql.Append(" MMLD.RunningPreDay AS RunningPreDay,");
            sql.Append(" MMLD.CommonUsePreDay AS CommonUsePreDay,");
            sql.Append(" MMLD.FuelConsumptionRate AS FuelConsumptionRate,");
            sql.Append(" MMLD.FuelType AS FuelType,");
            sql.Append(" MMLD.FuelConsumption AS FuelConsumption");
            sql.Append(" FROM M_MachineLossDetails MMLD");
            sql.Append(" WHERE MMLD.MachineLossSequence = @MachineLossSequence");
            sql.Append(" AND MMLD.MachineLossCode = @MachineLossCode");

            var param = new
            {
                MachineLossCode = machineLossCode,
                MachineLossSequence = machineLossSequence

            };

            // The result is enumerated first by Count and then by First. Dapper buffers rows by
            // default, so both calls read the same list.
            var details = Connection.Query<MachineLossDetailDBEntity>(sql.ToString(), param);
            // An empty result returns null, so callers must handle a missing detail. If several
            // rows match, First returns the first row SQLite delivered instead of failing.
            if (details.Count() <= 0)
            {
                return null;
            }

            return details.First();
        }

        public Task<int> Insert(IList<MachineLossDetailDBEntity> entities, CancellationToken cancellationToken)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineLossDetails");
            // Thirty-one parameters bind by position to the table's columns. Adding, removing or
            // reordering a column in M_MachineLossDetails means reordering this list to match; the
            // SELECT above names every column and does not depend on column order.
            sql.Append(" VALUES(");
            sql.Append(" @MachineLossCode,");
            sql.Append(" @MachineLossSequence,");
            sql.Append(" @RowName,");
            sql.Append(" @EngineOutput,");
            sql.Append(" @MachineWeight,");
            sql.Append(" @BasePrice,");
            sql.Append(" @StandardUseYears,");
            sql.Append(" @StandardRunningTime,");
            sql.Append(" @StandardRunningDate,");
            sql.Append(" @StandardCommonUseDate,");
            sql.Append(" @MaintenanceRepairCostRate,");
            sql.Append(" @MaintenanceRepairCostRatePeriodic,");
            sql.Append(" @MaintenanceRepairCostRateOnSite,");
            sql.Append(" @AnnualControlCostRate,");
            sql.Append(" @MachineRelicRate,");
            sql.Append(" @LossRateExponentiation,");
            sql.Append(" @UsageType,");
            sql.Append(" @RunningLossRate,");
            sql.Append(" @RunningLoss,");
            sql.Append(" @CommonUseLossRate,");
            sql.Append(" @CommonUseLoss,");
            sql.Append(" @RunningConversionLossRate,");
            sql.Append(" @RunningConversionLoss,");
            sql.Append(" @CommonUseConversionLossRate,");
            sql.Append(" @CommonUseConversionLoss,");
            sql.Append(" @OnSiteRepairCostHour,");
            sql.Append(" @RunningPreDay,");
            sql.Append(" @CommonUsePreDay,");
            sql.Append(" @FuelConsumptionRate,");
            sql.Append(" @FuelType,");
            sql.Append(" @FuelConsumption)");

            // Dapper executes the insert once per entity in the list, and the task completes with
            // the summed affected row count. The cancellation token is passed through to the async
            // execution.
            return Connection.ExecuteAsync(sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
