/*
 * Holds one detail row of a machine loss entry, tied to MachineLossEntity by year, month,
 * revision, category code and MachineLossCode. MachineLossSequence tells the rows of the same
 * entry apart. Every figure, from engine output and base price to loss rates, losses and fuel
 * consumption, is stored as a string. Any arithmetic therefore needs parsing first, and a blank or
 * non-numeric value must be handled when it is parsed.
 */
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineLosses;
/// <summary>
/// 機械損料詳細
/// </summary>
public class MachineLossDetailEntity : CommonColumnEntity
{
    public string MachineLossYear { get; set; } = null!;
    public string MachineLossMonth { get; set; } = null!;
    public short MachineLossRevision { get; set; }
    public string MachineLossCategoryCode { get; set; } = null!;
    public string MachineLossCode { get; set; } = null!;
    public short MachineLossSequence { get; set; }
    public string RowName { get; set; } = null!;
    public string EngineOutput { get; set; } = null!;
    public string MachineWeight { get; set; } = null!;
    public string BasePrice { get; set; } = null!;
    public string StandardUseYears { get; set; } = null!;
    public string StandardRunningTime { get; set; } = null!;
    public string StandardRunningDate { get; set; } = null!;
    public string StandardCommonUseDate { get; set; } = null!;
    public string MaintenanceRepairCostRate { get; set; } = null!;
    public string MaintenanceRepairCostRatePeriodic { get; set; } = null!;
    public string MaintenanceRepairCostRateOnSite { get; set; } = null!;
    public string AnnualControlCostRate { get; set; } = null!;
    public string MachineRelicRate { get; set; } = null!;
    public string LossRateExponentiation { get; set; } = null!;
    public string UsageType { get; set; } = null!;
    /// <summary>
    /// Each loss rate is stored next to its loss amount, and the conversion and common use variants
    /// also come in rate and amount pairs. Nothing here keeps a pair consistent.
    /// </summary>
    public string RunningLossRate { get; set; } = null!;
    public string RunningLoss { get; set; } = null!;
    public string CommonUseLossRate { get; set; } = null!;
    public string CommonUseLoss { get; set; } = null!;
    public string RunningConversionLossRate { get; set; } = null!;
    public string RunningConversionLoss { get; set; } = null!;
    public string CommonUseConversionLossRate { get; set; } = null!;
    public string CommonUseConversionLoss { get; set; } = null!;
    public string OnSiteRepairCostHour { get; set; } = null!;
    public string RunningPreDay { get; set; } = null!;
    public string CommonUsePreDay { get; set; } = null!;
    public string FuelConsumptionRate { get; set; } = null!;
    public string FuelType { get; set; } = null!;
    public string FuelConsumption { get; set; } = null!;
}
