/*
 * Holds a formula parameter string for one correction kind in a site closing section of a
 * correction version and orderer category. The string is carried as it is, without parsing.
 */
using System;

namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public class SiteClosingExpenseCorrectionEntity : CommonColumnEntity
    {
        public string SiteClosingCorrectionYear { get; set; }

        public string SiteClosingCorrectionMonth { get; set; }

        public Int16 SiteClosingCorrectionRevision { get; set; }

        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        public Int16 SiteClosingSection { get; set; }

        public Int16 CorrectionKindSequence { get; set; }

        public string FormulaParameter { get; set; }
    }
}
