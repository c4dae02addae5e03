/*
 * Groups every kind of site closing correction row into one result: accomplishes, kinds, rates,
 * basic unit price corrections, expense corrections and section display rows. Each list is null
 * until it is assigned, so code that reads the result must check before iterating.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public class SiteClosingCorrectionResultEntity
    {
        public IList<SiteClosingCorrectionAccomplishEntity> SiteClosingCorrectionAccomplishes { get; set; }

        public IList<SiteClosingCorrectionKindEntity> SiteClosingCorrectionKinds { get; set; }

        public IList<SiteClosingCorrectionRateEntity> SiteClosingCorrectionRates { get; set; }

        public IList<SiteClosingBasicUnitPriceCorrectionEntity> SiteClosingBasicUnitPriceCorrections { get; set; }

        public IList<SiteClosingExpenseCorrectionEntity> SiteClosingExpenseCorrections { get; set; }

        public IList<SiteClosingCorrectionEntity> SiteClosingCorrections { get; set; }
    }
}
