/*
 * The site-closing correction (現場閉所補正) master: per construction section, the correction
 * kinds, their rates per accomplishment (達成状況), the corrections of basic unit prices and of
 * the expenses, and the orderer's settings.
 */
using Privizo.Core.Entities.Expenses;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.Master.SiteClosingCorrections
{
    /// <summary>The orderer category of the site-closing corrections.</summary>
    public class SiteClosingCorrectionOrdererCategory
    {
        public string SiteClosingCorrectionOrdererCategoryCode { get; }
        public string SiteClosingCorrectionOrdererCategoryName { get; }
        public bool EstimateAreaEnabled { get; }

        /// <summary>
        /// Newtonsoft fills this constructor by matching JSON property names to parameter names
        /// without regard to case. This is how the get-only properties of each class in this file
        /// receive their values when an estimate is read back.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingCorrectionOrdererCategory(string siteClosingCorrectionOrdererCategoryCode, string siteClosingCorrectionOrdererCategoryName, bool estimateAreaEnabled)
        {
            SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode;
            SiteClosingCorrectionOrdererCategoryName = siteClosingCorrectionOrdererCategoryName;
            EstimateAreaEnabled = estimateAreaEnabled;
        }
    }

    /// <summary>The corrections of market and standard unit prices of one section.</summary>
    public class SiteClosingCorrection
    {
        /// <summary>
        /// SiteClosingSection is the field shared by each per-section class in this file; the lists
        /// are related by comparing it, as GetExpenses does with the rates.
        /// </summary>
        public short SiteClosingSection { get; }
        /// <summary>
        /// The market and standard unit price corrections each come as a code, a display name and
        /// an icon file name, kept as given with no check for null or empty.
        /// </summary>
        public string MarketUnitPriceCorrectionCode { get; }
        public string MarketUnitPriceCorrectionDisplayName { get; }
        public string MarketUnitPriceCorrectionIconFileName { get; }
        public string StandardUnitPriceCorrectionCode { get; }
        public string StandardUnitPriceCorrectionDisplayName { get; }
        public string StandardUnitPriceCorrectionIconFileName { get; }

        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingCorrection(short siteClosingSection, string marketUnitPriceCorrectionCode, string marketUnitPriceCorrectionDisplayName, string marketUnitPriceCorrectionIconFileName, string standardUnitPriceCorrectionCode, string standardUnitPriceCorrectionDisplayName, string standardUnitPriceCorrectionIconFileName)
        {
            SiteClosingSection = siteClosingSection;
            MarketUnitPriceCorrectionCode = marketUnitPriceCorrectionCode;
            MarketUnitPriceCorrectionDisplayName = marketUnitPriceCorrectionDisplayName;
            MarketUnitPriceCorrectionIconFileName = marketUnitPriceCorrectionIconFileName;
            StandardUnitPriceCorrectionCode = standardUnitPriceCorrectionCode;
            StandardUnitPriceCorrectionDisplayName = standardUnitPriceCorrectionDisplayName;
            StandardUnitPriceCorrectionIconFileName = standardUnitPriceCorrectionIconFileName;
        }
    }

    /// <summary>An accomplishment level of one section.</summary>
    public class SiteClosingCorrectionAccomplish
    {
        public short SiteClosingSection { get; }
        /// <summary>
        /// AccomplishOrder sits beside the code, and the same section, code and order are repeated
        /// on each SiteClosingCorrectionRate.
        /// </summary>
        public string AccomplishCode { get; }
        public short AccomplishOrder { get; }
        public string AccomplishName { get; }
        public string LocalAccomplishName { get; }
        /// <summary>
        /// A plain bool that marks the level taken by default; nothing in this class stops two
        /// levels of one section from both being marked.
        /// </summary>
        public bool DefaultSetting { get; }

        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingCorrectionAccomplish(short siteClosingSection, string accomplishCode, short accomplishOrder, string accomplishName, string localAccomplishName, bool defaultSetting)
        {
            SiteClosingSection = siteClosingSection;
            AccomplishCode = accomplishCode;
            AccomplishOrder = accomplishOrder;
            AccomplishName = accomplishName;
            LocalAccomplishName = localAccomplishName;
            DefaultSetting = defaultSetting;
        }
    }

    /// <summary>A kind of correction of one section.</summary>
    public class SiteClosingCorrectionKind
    {
        public short SiteClosingSection { get; }
        /// <summary>
        /// The sequence numbers a kind within its section, so two sections can reuse the same
        /// number; GetExpenses joins on the pair of section and sequence.
        /// </summary>
        public short CorrectionKindSequence { get; }
        public string CorrectionKindName { get; }

        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingCorrectionKind(short siteClosingSection, short correctionKindSequence, string correctionKindName)
        {
            SiteClosingSection = siteClosingSection;
            CorrectionKindSequence = correctionKindSequence;
            CorrectionKindName = correctionKindName;
        }
    }

    /// <summary>The rate of a kind of correction at one accomplishment level.</summary>
    public class SiteClosingCorrectionRate
    {
        /// <summary>
        /// A rate belongs to one section, one accomplishment level and one correction kind. For
        /// example, a section with three levels and two kinds has up to six rate rows.
        /// </summary>
        public short SiteClosingSection { get; }
        public string AccomplishCode { get; }
        public short AccomplishOrder { get; }
        public short CorrectionKindSequence { get; }
        /// <summary>
        /// A decimal holds a rate such as 0.05 exactly rather than as a binary fraction.
        /// </summary>
        public decimal CorrectionRate { get; }

        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingCorrectionRate(short siteClosingSection, string accomplishCode, short accomplishOrder, short correctionKindSequence, decimal correctionRate)
        {
            SiteClosingSection = siteClosingSection;
            AccomplishCode = accomplishCode;
            AccomplishOrder = accomplishOrder;
            CorrectionKindSequence = correctionKindSequence;
            CorrectionRate = correctionRate;
        }
    }

    /// <summary>An accomplishment code.</summary>
    public class SiteClosingCorrectionAccomplishCodeMaster
    {
        /// <summary>
        /// Unlike the other classes here, this one has no section field, so a code in this list is
        /// not tied to any one section.
        /// </summary>
        public string AccomplishCode { get; }
        public string AccomplishName { get; }
        public string Remarks { get; }

        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingCorrectionAccomplishCodeMaster(string accomplishCode, string accomplishName, string remarks)
        {
            AccomplishCode = accomplishCode;
            AccomplishName = accomplishName;
            Remarks = remarks;
        }
    }

    /// <summary>
    /// The Source properties hold what was loaded or set and may be null. The matching properties
    /// without the prefix return an empty sequence instead, so reading code should use those.
    /// </summary>
    public class SiteClosingCorrectionMasterData
    {
        /// <summary>
        /// This is a single category, not a list. Unlike the sequences below it has no empty
        /// fallback, so it can be null.
        /// </summary>
        public SiteClosingCorrectionOrdererCategory SiteClosingCorrectionOrdererCategory { get; set; }
        public IEnumerable<SiteClosingCorrection> SourceSiteClosingCorrections { get; set; }
        public IEnumerable<SiteClosingCorrectionAccomplishCodeMaster> SourceSiteClosingCorrectionAccomplishCodes { get; set; }
        public IEnumerable<SiteClosingCorrectionAccomplish> SourceSiteClosingCorrectionAccomplishes { get; set; }
        public IEnumerable<SiteClosingCorrectionKind> SourceSiteClosingCorrectionKinds { get; set; }
        public IEnumerable<SiteClosingCorrectionRate> SourceSiteClosingCorrectionRates { get; set; }
        public IEnumerable<Corrections.SiteClosingBasicUnitPriceCorrection> SourceSiteClosingBasicUnitPriceCorrections { get; set; }
        public IEnumerable<Corrections.SiteClosingExpenseCorrection> SourceSiteClosingExpenseCorrections { get; set; }

        /// <summary>
        /// Each fallback getter returns the Source sequence itself when it is set, not a copy, so a
        /// lazily built sequence assigned to a Source property is enumerated again at every read.
        /// </summary>
        public IEnumerable<SiteClosingCorrection> SiteClosingCorrections => SourceSiteClosingCorrections ?? Enumerable.Empty<SiteClosingCorrection>();
        public IEnumerable<SiteClosingCorrectionAccomplishCodeMaster> SiteClosingCorrectionAccomplishCodes => SourceSiteClosingCorrectionAccomplishCodes ?? Enumerable.Empty<SiteClosingCorrectionAccomplishCodeMaster>();
        public IEnumerable<SiteClosingCorrectionAccomplish> SiteClosingCorrectionAccomplishes => SourceSiteClosingCorrectionAccomplishes ?? Enumerable.Empty<SiteClosingCorrectionAccomplish>();
        public IEnumerable<SiteClosingCorrectionKind> SiteClosingCorrectionKinds => SourceSiteClosingCorrectionKinds ?? Enumerable.Empty<SiteClosingCorrectionKind>();
        public IEnumerable<SiteClosingCorrectionRate> SiteClosingCorrectionRates => SourceSiteClosingCorrectionRates ?? Enumerable.Empty<SiteClosingCorrectionRate>();
        public IEnumerable<Corrections.SiteClosingBasicUnitPriceCorrection> SiteClosingBasicUnitPriceCorrections => SourceSiteClosingBasicUnitPriceCorrections ?? Enumerable.Empty<Corrections.SiteClosingBasicUnitPriceCorrection>();
        /// <summary>
        /// GetExpenses joins these expense corrections with SiteClosingCorrectionRates on section
        /// and correction kind sequence. For example, an expense in section 1, kind 2, with rates
        /// for section 1, kind 2 at two accomplishment codes yields two entities, each with the
        /// expense's FormulaParameter and one of the rates. An expense with no matching rate yields
        /// none. ToArray runs the join at once, so later changes to the Source lists leave a
        /// returned result as it was.
        /// </summary>
        public IEnumerable<Corrections.SiteClosingExpenseCorrection> SiteClosingExpenseCorrections => SourceSiteClosingExpenseCorrections ?? Enumerable.Empty<Corrections.SiteClosingExpenseCorrection>();

        /// <summary>
        /// The expense corrections with their rate at each accomplishment level of their section.
        /// </summary>
        public IEnumerable<SiteClosingCorrectionExpenseEntity> GetExpenses()
            => (from expense in SiteClosingExpenseCorrections
                join rate in SiteClosingCorrectionRates
                on new { expense.SiteClosingSection, expense.CorrectionKindSequence } equals new { rate.SiteClosingSection, rate.CorrectionKindSequence }
                select new SiteClosingCorrectionExpenseEntity(expense.SiteClosingSection, rate.AccomplishCode, rate.AccomplishOrder, expense.FormulaParameter, rate.CorrectionRate)).ToArray();
    }
}
