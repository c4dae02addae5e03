/*
 * What the reports print: the heading items shared by all reports, and the options of the
 * estimate report and of the basic unit price summary.
 */
using Privizo.Types;

namespace Privizo.Core.Entities.Report.Setting
{
    /// <summary>
    /// Mutable options with the same shape in both report settings. Each string starts empty rather
    /// than null, so reading one that was never set gives an empty string.
    /// </summary>
    public class CommonReportSettingEntity
    {
        public bool IsPrintCompanyName { get; set; }
        public string CompanyName { get; set; } = string.Empty;
        public bool IsPrintSectionName { get; set; }
        public string SectionName { get; set; } = string.Empty;
        public bool IsPrintContactName { get; set; }
        public string ContactName { get; set; } = string.Empty;
        public bool IsPrintStaffsName { get; set; }
        public string StaffsName { get; set; } = string.Empty;
        public bool IsPrintDate { get; set; }
        public bool IsPrintPage { get; set; }
        /// <summary>
        /// Page numbering starts at 1 unless it is set otherwise.
        /// </summary>
        public int FirstPageNum { get; set; } = 1;
    }

    public class ReportSettingBasicUnitPriceAggregateEntity
    {
        /// <summary>
        /// Each setting object creates its own common setting, so two settings share one only when
        /// the same instance is assigned to both.
        /// </summary>
        public CommonReportSettingEntity ReportSettingEntity { get; set; } = new CommonReportSettingEntity();
        public bool IsNotPrintUnitPrice { get; set; }
        public bool IsPrintClassificationSummary { get; set; }
        public bool IsBasicUnitPriceAggregateReportPrintTiTle { get; set; }
        public string BasicUnitPriceAggregateReportTitle { get; set; } = string.Empty;
        public bool IsPrintConstructionName { get; set; }
    }

    /// <summary>
    /// Options of the estimate report. A new instance has every flag false and ExpenseOutputType at
    /// its enum's default value.
    /// </summary>
    public class ReportSettingConstructionEntity
    {
        public CommonReportSettingEntity ReportSettingEntity { get; set; } = new CommonReportSettingEntity();
        public bool IsNotOutputPriceZeroStack { get; set; }
        public bool IsNotOutputParentAllChildrenNotOutput { get; set; }
        public bool IsNotOutputAdjustmentPriceStackEntity { get; set; }
        public bool IsNotOutputFreeLoanMachineStackEntity { get; set; }
        public bool IsNotOutputSuppliedGoodsStackEntity { get; set; }
        /// <summary>
        /// Read by ReportClassificationTypeEntity.GetDisplayCode to decide on the "*" mark.
        /// </summary>
        public bool IsOutputUniqueMark { get; set; }
        public bool IsNotOutputPriceZeroExpenseStack { get; set; }
        public bool IsNotOutputExpenseLowerLevelOfOverhead { get; set; }
        public bool IsNotOutputSpecialOrOriginal { get; set; }
        public bool IsNotOutputConstructionPackage { get; set; }
        public bool IsNotOutputYardstick { get; set; }
        public bool IsNotOutputMachineOperation { get; set; }
        public bool IsNotProcessNotOutputSpecialChildren { get; set; }
        /// <summary>
        /// Read before IsOutputPriceTableCondition in ReportClassificationTypeGridRowEntity, so
        /// when both are on and a PDF source has conditions, the PDF texts win.
        /// </summary>
        public bool IsOutputPDFSourcePriceTableCondition { get; set; }
        public bool IsOutputPriceTableCondition { get; set; }
        public bool IsNotOutputTotalLine { get; set; }
        public bool IsNotOutputSurveyQuantityLine { get; set; }
        public bool IsSundryExpensesRatePercentView { get; set; }
        public ReportExpenseOutputType ExpenseOutputType { get; set; }
    }
}
