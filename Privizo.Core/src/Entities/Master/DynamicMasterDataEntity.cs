/*
 * The master data an estimate has loaded for its unit price kind, saved with it so that it opens
 * without the databases.
 */
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Entities.Master.RateDetails;
using Privizo.Core.Entities.Master.SiteClosingCorrections;
using Privizo.Core.Entities.Master.StandardUnitPrices;

namespace Privizo.Core.Entities.Master
{
    /// <summary>
    /// Every property starts as a new, empty master object, so a freshly made entity holds no null
    /// master until a setter is given one.
    /// </summary>
    public class DynamicMasterDataEntity
    {
        public CorrectionMasterData CorrectionMasterData { get; set; } = new CorrectionMasterData();
        public BasicUnitPriceAggregateMasterData BasicUnitPriceAggregateMasterData { get; set; } = new BasicUnitPriceAggregateMasterData();
        public SiteClosingCorrectionMasterData SiteClosingCorrectionMasterData { get; set; } = new SiteClosingCorrectionMasterData();
        public ExpenseKindAggregateMasterData ExpenseKindAggregateMasterData { get; set; } = new ExpenseKindAggregateMasterData();
        public ConstructionPackageMasterData ConstructionPackageMasterData { get; set; } = new ConstructionPackageMasterData();
        /// <summary>
        /// RateDetailMasterData starts its RateDetails as null rather than empty, unlike the
        /// collections of most sibling masters, so readers of that list must allow for null.
        /// </summary>
        public RateDetailMasterData RateDetailMasterData { get; set; } = new RateDetailMasterData();
        public StandardUnitPriceMasterData StandardUnitPriceMasterData { get; set; } = new StandardUnitPriceMasterData();
    }
}
