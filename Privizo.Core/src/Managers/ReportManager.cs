/*
 * The client's report side (App.ReportManager): the report data builders of the estimate report
 * and of the basic unit price summary, whose settings share one set of heading items
 * (CommonReportSetting), and the report copy of the estimate that the estimate report reads.
 */
using Privizo.Core.Entities.Report.Setting;

namespace Privizo.Core.Managers
{
    public class ReportManager
    {
        public ReportManager()
        {
            ReportDataManager = new ReportDataManager(new ReportSettingConstructionEntity { ReportSettingEntity = CommonReportSetting });
            ReportBasicUnitPriceAggregateDataManager = new ReportBasicUnitPriceAggregateDataManager(new ReportSettingBasicUnitPriceAggregateEntity { ReportSettingEntity = CommonReportSetting });
        }

        public CommonReportSettingEntity CommonReportSetting { get; } = new CommonReportSettingEntity();

        public ReportDataManager ReportDataManager { get; }

        public ReportBasicUnitPriceAggregateDataManager ReportBasicUnitPriceAggregateDataManager { get; }

        public void SetConstructionManager(ConstructionManager constructionManager)
        {
            ReportDataManager.SetConstructionManager(constructionManager);
        }
    }
}
