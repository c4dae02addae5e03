using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    /// <summary>
    /// 機械損料マスタ<para />
    /// 2020/01/13時点<para />
    /// </summary>
    public class MachineLossDetailDBEntity : CommonColumnDBEntity
    {
        /// <summary>
        /// 機械損料年度<para />
        /// </summary>
        public String MachineLossYear { get; set; }
        /// <summary>
        /// 機械損料月度<para />
        /// </summary>
        public String MachineLossMonth { get; set; }
        /// <summary>
        /// 機械損料改訂<para />
        /// </summary>
        public Int16 MachineLossRevision { get; set; }
        /// <summary>
        /// 機械損料名称区分コード<para />
        /// </summary>
        public String MachineLossCategoryCode { get; set; }
        /// <summary>
        /// 機械損料コード<para />
        /// </summary>
        public String MachineLossCode { get; set; }
        /// <summary>
        /// 機械損料名称種別ID<para />
        /// </summary>
        public Int16 MachineLossSequence { get; set; }
        /// <summary>
        /// 列名称<para />
        /// </summary>
        public String RowName { get; set; }
        /// <summary>
        /// エンジン出力<para />
        /// </summary>
        public String EngineOutput { get; set; }
        /// <summary>
        /// 機械重量<para />
        /// </summary>
        public String MachineWeight { get; set; }
        /// <summary>
        /// 基礎価格<para />
        /// </summary>
        public String BasePrice { get; set; }
        /// <summary>
        /// 標準使用年数<para />
        /// </summary>
        public String StandardUseYears { get; set; }
        /// <summary>
        /// 標準使用時間<para />
        /// </summary>
        public String StandardRunningTime { get; set; }
        /// <summary>
        /// 標準使用日数<para />
        /// </summary>
        public String StandardRunningDate { get; set; }
        /// <summary>
        /// 標準供用日数<para />
        /// </summary>
        public String StandardCommonUseDate { get; set; }
        /// <summary>
        /// 修理費率<para />
        /// </summary>
        public String MaintenanceRepairCostRate { get; set; }
        /// <summary>
        /// 修理費率（定期）<para />
        /// </summary>
        public String MaintenanceRepairCostRatePeriodic { get; set; }
        /// <summary>
        /// 修理費率（可動）<para />
        /// </summary>
        public String MaintenanceRepairCostRateOnSite { get; set; }
        /// <summary>
        /// 管理費率<para />
        /// </summary>
        public String AnnualControlCostRate { get; set; }
        /// <summary>
        /// 機械再生使用費率<para />
        /// </summary>
        public String MachineRelicRate { get; set; }
        /// <summary>
        /// 損料割増率数<para />
        /// </summary>
        public String LossRateExponentiation { get; set; }
        /// <summary>
        /// 使用種別<para />
        /// </summary>
        public String UsageType { get; set; }
        /// <summary>
        /// 運転損料率<para />
        /// </summary>
        public String RunningLossRate { get; set; }
        /// <summary>
        /// 運転損料<para />
        /// </summary>
        public String RunningLoss { get; set; }
        /// <summary>
        /// 供用損料率<para />
        /// </summary>
        public String CommonUseLossRate { get; set; }
        /// <summary>
        /// 供用損料<para />
        /// </summary>
        public String CommonUseLoss { get; set; }
        /// <summary>
        /// 運転換算損料率<para />
        /// </summary>
        public String RunningConversionLossRate { get; set; }
        /// <summary>
        /// 運転換算損料<para />
        /// </summary>
        public String RunningConversionLoss { get; set; }
        /// <summary>
        /// 供用換算損料率<para />
        /// </summary>
        public String CommonUseConversionLossRate { get; set; }
        /// <summary>
        /// 供用換算損料<para />
        /// </summary>
        public String CommonUseConversionLoss { get; set; }
        /// <summary>
        /// 可動修理費率<para />
        /// </summary>
        public String OnSiteRepairCostHour { get; set; }
        /// <summary>
        /// 運転1日当り<para />
        /// </summary>
        public String RunningPreDay { get; set; }
        /// <summary>
        /// 供用1日当り<para />
        /// </summary>
        public String CommonUsePreDay { get; set; }
        /// <summary>
        /// 燃料消費率<para />
        /// </summary>
        public String FuelConsumptionRate { get; set; }
        /// <summary>
        /// 使用燃料種別<para />
        /// </summary>
        public String FuelType { get; set; }
        /// <summary>
        /// 燃料消費量<para />
        /// </summary>
        public String FuelConsumption { get; set; }

        public MachineLossDetailDBEntity() : base() { }
    }
}
