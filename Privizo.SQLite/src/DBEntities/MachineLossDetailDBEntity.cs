namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械損料詳細データベースエンティティです。
    /// </summary>
    public sealed class MachineLossDetailDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械損料コードを取得または設定します。
        /// </summary>
        /// <returns>機械損料コード</returns>
        public string MachineLossCode { get; set; }
        /// <summary>
        /// 機械損料順序を取得または設定します。
        /// </summary>
        /// <returns>機械損料順序</returns>
        public short MachineLossSequence { get; set; }
        /// <summary>
        /// 行名を取得または設定します。
        /// </summary>
        /// <returns>行名</returns>
        public string RowName { get; set; }
        /// <summary>
        /// 機関出力を取得または設定します。
        /// </summary>
        /// <returns>機関出力</returns>
        public string EngineOutput { get; set; }
        /// <summary>
        /// 機械重量を取得または設定します。
        /// </summary>
        /// <returns>機械重量</returns>
        public string MachineWeight { get; set; }
        /// <summary>
        /// 基礎価格を取得または設定します。
        /// </summary>
        /// <returns>基礎価格</returns>
        public string BasePrice { get; set; }
        /// <summary>
        /// 標準使用年数を取得または設定します。
        /// </summary>
        /// <returns>標準使用年数</returns>
        public string StandardUseYears { get; set; }
        /// <summary>
        /// 標準運転時間を取得または設定します。
        /// </summary>
        /// <returns>標準運転時間</returns>
        public string StandardRunningTime { get; set; }
        /// <summary>
        /// 標準運転日数を取得または設定します。
        /// </summary>
        /// <returns>標準運転日数</returns>
        public string StandardRunningDate { get; set; }
        /// <summary>
        /// 標準供用日数を取得または設定します。
        /// </summary>
        /// <returns>標準供用日数</returns>
        public string StandardCommonUseDate { get; set; }
        /// <summary>
        /// 修理費償却率を取得または設定します。
        /// </summary>
        /// <returns>修理費償却率</returns>
        public string MaintenanceRepairCostRate { get; set; }
        /// <summary>
        /// 修理費償却率 定期的取替を取得または設定します。
        /// </summary>
        /// <returns>修理費償却率 定期的取替</returns>
        public string MaintenanceRepairCostRatePeriodic { get; set; }
        /// <summary>
        /// 修理費償却率 送り傷を取得または設定します。
        /// </summary>
        /// <returns>修理費償却率 送り傷</returns>
        public string MaintenanceRepairCostRateOnSite { get; set; }
        /// <summary>
        /// 管理費償却率 蜜損料に対しての率を取得または設定します。
        /// </summary>
        /// <returns>管理費償却率 蜜損料に対しての率</returns>
        public string AnnualControlCostRate { get; set; }
        /// <summary>
        /// 機械廃熱の率を取得または設定します。
        /// </summary>
        /// <returns>機械廃熱の率</returns>
        public string MachineRelicRate { get; set; }
        /// <summary>
        /// 損料率の算出に使用する指数を取得または設定します。
        /// </summary>
        /// <returns>損料率の算出に使用する指数</returns>
        public string LossRateExponentiation { get; set; }
        /// <summary>
        /// 使用形態を取得または設定します。
        /// </summary>
        /// <returns>使用形態</returns>
        public string UsageType { get; set; }
        /// <summary>
        /// 運転中の損料率を取得または設定します。
        /// </summary>
        /// <returns>運転中の損料率</returns>
        public string RunningLossRate { get; set; }
        /// <summary>
        /// 運転中の損料を取得または設定します。
        /// </summary>
        /// <returns>運転中の損料</returns>
        public string RunningLoss { get; set; }
        /// <summary>
        /// 供用中の損料率を取得または設定します。
        /// </summary>
        /// <returns>供用中の損料率</returns>
        public string CommonUseLossRate { get; set; }
        /// <summary>
        /// 供用中の損料を取得または設定します。
        /// </summary>
        /// <returns>供用中の損料</returns>
        public string CommonUseLoss { get; set; }
        /// <summary>
        /// 運転＋転運の損料率を取得または設定します。
        /// </summary>
        /// <returns>運転＋転運の損料率</returns>
        public string RunningConversionLossRate { get; set; }
        /// <summary>
        /// 運転＋転運の損料を取得または設定します。
        /// </summary>
        /// <returns>運転＋転運の損料</returns>
        public string RunningConversionLoss { get; set; }
        /// <summary>
        /// 供用＋転運の損料率を取得または設定します。
        /// </summary>
        /// <returns>供用＋転運の損料率</returns>
        public string CommonUseConversionLossRate { get; set; }
        /// <summary>
        /// 供用＋転運の損料を取得または設定します。
        /// </summary>
        /// <returns>供用＋転運の損料</returns>
        public string CommonUseConversionLoss { get; set; }
        /// <summary>
        /// 現場修理費を取得または設定します。
        /// </summary>
        /// <returns>現場修理費</returns>
        public string OnSiteRepairCostHour { get; set; }
        /// <summary>
        /// 運転１日当たりの損料を取得または設定します。
        /// </summary>
        /// <returns>運転１日当たりの損料</returns>
        public string RunningPreDay { get; set; }
        /// <summary>
        /// 供用１日当たりの損料を取得または設定します。
        /// </summary>
        /// <returns>供用１日当たりの損料</returns>
        public string CommonUsePreDay { get; set; }
        /// <summary>
        /// 燃料消費量の率を取得または設定します。
        /// </summary>
        /// <returns>燃料消費量の率</returns>
        public string FuelConsumptionRate { get; set; }
        /// <summary>
        /// 燃料の種類を取得または設定します。
        /// </summary>
        /// <returns>燃料の種類</returns>
        public string FuelType { get; set; }
        /// <summary>
        /// 燃料消費量を取得または設定します。
        /// </summary>
        /// <returns>燃料消費量</returns>
        public string FuelConsumption { get; set; }
    }
}
