/*
 * Which master data an estimate uses: for each kind of master, the year, month, revision (and
 * category) that its unit price kind (region, orderer, business type, price year) points at.
 */
using Privizo.Core.Elements;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities.UnitPriceKind
{
    /// <summary>The basic unit prices of one category.</summary>
    public class BasicUnitPriceUnitPriceKindEntity
    {
        /// <summary>
        /// Year, month and revision of the master plus its category code together name one basic
        /// unit price category. UnitPriceKindEntity.BasicUnitPrices holds several of these.
        /// </summary>
        public BasicUnitPriceYearElement BasicUnitPriceYear { get; }
        public BasicUnitPriceMonthElement BasicUnitPriceMonth { get; }
        public BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; }
        public BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; }

        /// <summary>
        /// Each element is stored as passed and no null is replaced. Newtonsoft binds the
        /// parameters to the saved properties by name, so a property missing from the JSON leaves
        /// its element null.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public BasicUnitPriceUnitPriceKindEntity(BasicUnitPriceYearElement basicUnitPriceYear, BasicUnitPriceMonthElement basicUnitPriceMonth, BasicUnitPriceRevisionElement basicUnitPriceRevision, BasicUnitPriceCategoryCodeElement basicUnitPriceCategoryCode)
        {
            BasicUnitPriceYear = basicUnitPriceYear;
            BasicUnitPriceMonth = basicUnitPriceMonth;
            BasicUnitPriceRevision = basicUnitPriceRevision;
            BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;
        }
    }

    /// <summary>The machine loss master.</summary>
    public class MachineLossUnitPriceKindEntity
    {
        /// <summary>
        /// Same year, month, revision and category code shape as the basic unit price key, but
        /// UnitPriceKindEntity holds only one, in MachineLoss.
        /// </summary>
        public MachineLossYearElement MachineLossYear { get; }
        public MachineLossMonthElement MachineLossMonth { get; }
        public MachineLossRevisionElement MachineLossRevision { get; }
        public MachineLossCategoryCodeElement MachineLossCategoryCode { get; }

        /// <summary>
        /// As with the other keys in this file, the constructor stores the elements as passed and
        /// adds no checks.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public MachineLossUnitPriceKindEntity(MachineLossYearElement machineLossYear, MachineLossMonthElement machineLossMonth, MachineLossRevisionElement machineLossRevision, MachineLossCategoryCodeElement machineLossCategoryCode)
        {
            MachineLossYear = machineLossYear;
            MachineLossMonth = machineLossMonth;
            MachineLossRevision = machineLossRevision;
            MachineLossCategoryCode = machineLossCategoryCode;
        }
    }

    /// <summary>An expense kind master.</summary>
    public class ExpenseKindUnitPriceKindEntity
    {
        /// <summary>
        /// Several of these sit in UnitPriceKindEntity.ExpenseKinds, and one of them, or any other
        /// object, can be set as SelectedExpenseKind.
        /// </summary>
        public ExpenseKindYearElement ExpenseKindYear { get; }
        public ExpenseKindMonthElement ExpenseKindMonth { get; }
        public ExpenseKindRevisionElement ExpenseKindRevision { get; }
        public ExpenseKindCategoryCodeElement ExpenseKindCategoryCode { get; }

        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindUnitPriceKindEntity(ExpenseKindYearElement expenseKindYear, ExpenseKindMonthElement expenseKindMonth, ExpenseKindRevisionElement expenseKindRevision, ExpenseKindCategoryCodeElement expenseKindCategoryCode)
        {
            ExpenseKindYear = expenseKindYear;
            ExpenseKindMonth = expenseKindMonth;
            ExpenseKindRevision = expenseKindRevision;
            ExpenseKindCategoryCode = expenseKindCategoryCode;
        }
    }

    /// <summary>A report template master.</summary>
    public class ReportUnitPriceKindEntity
    {
        /// <summary>
        /// Report keys form a list in UnitPriceKindEntity.Reports, which has no selected entry.
        /// </summary>
        public ReportYearElement ReportYear { get; }
        public ReportMonthElement ReportMonth { get; }
        public ReportRevisionElement ReportRevision { get; }
        public ReportCategoryCodeElement ReportCategoryCode { get; }

        /// <summary>
        /// Parameters named like the properties receive the saved values; a renamed parameter would
        /// no longer receive its JSON value and would stay null.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ReportUnitPriceKindEntity(ReportYearElement reportYear, ReportMonthElement reportMonth, ReportRevisionElement reportRevision, ReportCategoryCodeElement reportCategoryCode)
        {
            ReportYear = reportYear;
            ReportMonth = reportMonth;
            ReportRevision = reportRevision;
            ReportCategoryCode = reportCategoryCode;
        }
    }

    /// <summary>The stack area master.</summary>
    public class StackAreaUnitPriceKindEntity
    {
        /// <summary>
        /// Here the fourth key is an orderer category code rather than a category code.
        /// </summary>
        public StackAreaYearElement StackAreaYear { get; }
        public StackAreaMonthElement StackAreaMonth { get; }
        public StackAreaRevisionElement StackAreaRevision { get; }
        public StackAreaOrdererCategoryCodeElement StackAreaOrdererCategoryCode { get; }

        [Newtonsoft.Json.JsonConstructor]
        public StackAreaUnitPriceKindEntity(StackAreaYearElement stackAreaYear, StackAreaMonthElement stackAreaMonth, StackAreaRevisionElement stackAreaRevision, StackAreaOrdererCategoryCodeElement stackAreaOrdererCategoryCode)
        {
            StackAreaYear = stackAreaYear;
            StackAreaMonth = stackAreaMonth;
            StackAreaRevision = stackAreaRevision;
            StackAreaOrdererCategoryCode = stackAreaOrdererCategoryCode;
        }
    }

    /// <summary>The correction master.</summary>
    public class CorrectionUnitPriceKindEntity
    {
        /// <summary>
        /// Only three keys, year, month and revision, with no category code.
        /// </summary>
        public CorrectionYearElement CorrectionYear { get; }
        public CorrectionMonthElement CorrectionMonth { get; }
        public CorrectionRevisionElement CorrectionRevision { get; }

        /// <summary>
        /// A JSON object gives three values here, and any missing one stays null.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public CorrectionUnitPriceKindEntity(CorrectionYearElement correctionYear, CorrectionMonthElement correctionMonth, CorrectionRevisionElement correctionRevision)
        {
            CorrectionYear = correctionYear;
            CorrectionMonth = correctionMonth;
            CorrectionRevision = correctionRevision;
        }
    }

    /// <summary>The site-closing correction master.</summary>
    public class SiteClosingCorrectionUnitPriceKindEntity
    {
        /// <summary>
        /// Like the stack area key, the fourth key is an orderer category code.
        /// </summary>
        public SiteClosingCorrectionYearElement SiteClosingCorrectionYear { get; }
        public SiteClosingCorrectionMonthElement SiteClosingCorrectionMonth { get; }
        public SiteClosingCorrectionRevisionElement SiteClosingCorrectionRevision { get; }
        public SiteClosingCorrectionOrdererCategoryCodeElement SiteClosingCorrectionOrdererCategoryCode { get; }

        [Newtonsoft.Json.JsonConstructor]
        public SiteClosingCorrectionUnitPriceKindEntity(SiteClosingCorrectionYearElement siteClosingCorrectionYear, SiteClosingCorrectionMonthElement siteClosingCorrectionMonth, SiteClosingCorrectionRevisionElement siteClosingCorrectionRevision, SiteClosingCorrectionOrdererCategoryCodeElement siteClosingCorrectionOrdererCategoryCode)
        {
            SiteClosingCorrectionYear = siteClosingCorrectionYear;
            SiteClosingCorrectionMonth = siteClosingCorrectionMonth;
            SiteClosingCorrectionRevision = siteClosingCorrectionRevision;
            SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode;
        }
    }

    /// <summary>The expense kind aggregate master.</summary>
    public class ExpenseKindAggregateUnitPriceKindEntity
    {
        /// <summary>
        /// Three keys with no category code, like the correction key.
        /// </summary>
        public ExpenseKindAggregateYearElement ExpenseKindAggregateYear { get; }
        public ExpenseKindAggregateMonthElement ExpenseKindAggregateMonth { get; }
        public ExpenseKindAggregateRevisionElement ExpenseKindAggregateRevision { get; }

        [Newtonsoft.Json.JsonConstructor]
        public ExpenseKindAggregateUnitPriceKindEntity(ExpenseKindAggregateYearElement expenseKindAggregateYear, ExpenseKindAggregateMonthElement expenseKindAggregateMonth, ExpenseKindAggregateRevisionElement expenseKindAggregateRevision)
        {
            ExpenseKindAggregateYear = expenseKindAggregateYear;
            ExpenseKindAggregateMonth = expenseKindAggregateMonth;
            ExpenseKindAggregateRevision = expenseKindAggregateRevision;
        }
    }

    /// <summary>A price table standard (基準).</summary>
    public class PriceTableStandardEntity
    {
        /// <summary>
        /// The three keys of a standard. PriceTableUnitPriceKindEntity repeats them in its
        /// PriceTableStandard properties, so a price table entry can be matched to a standard by
        /// comparing those three values.
        /// </summary>
        public PriceTableStandardYearElement PriceTableStandardYear { get; }
        public PriceTableStandardMonthElement PriceTableStandardMonth { get; }
        public PriceTableStandardRevisionElement PriceTableStandardRevision { get; }

        [Newtonsoft.Json.JsonConstructor]
        public PriceTableStandardEntity(PriceTableStandardYearElement priceTableStandardYear, PriceTableStandardMonthElement priceTableStandardMonth, PriceTableStandardRevisionElement priceTableStandardRevision)
        {
            PriceTableStandardYear = priceTableStandardYear;
            PriceTableStandardMonth = priceTableStandardMonth;
            PriceTableStandardRevision = priceTableStandardRevision;
        }
    }

    /// <summary>The price tables of one standard and orderer.</summary>
    public class PriceTableUnitPriceKindEntity
    {
        /// <summary>
        /// Four sets of year, month and revision sit side by side: the standard's, the price
        /// table's own with its orderer category code, the yardstick master's and the construction
        /// package master's. DisplayOrder comes last.
        /// </summary>
        public PriceTableStandardYearElement PriceTableStandardYear { get; }
        public PriceTableStandardMonthElement PriceTableStandardMonth { get; }
        public PriceTableStandardRevisionElement PriceTableStandardRevision { get; }
        public PriceTableYearElement PriceTableYear { get; }
        public PriceTableMonthElement PriceTableMonth { get; }
        public PriceTableRevisionElement PriceTableRevision { get; }
        public PriceTableOrdererCategoryCodeElement PriceTableOrdererCategoryCode { get; }
        /// <summary>
        /// The yardstick and construction package versions are held apart from the price table's
        /// own, so the constructor accepts a different year, month or revision for each.
        /// </summary>
        public YardstickYearElement YardstickYear { get; }
        public YardstickMonthElement YardstickMonth { get; }
        public YardstickRevisionElement YardstickRevision { get; }
        public ConstructionPackageYearElement ConstructionPackageYear { get; }
        public ConstructionPackageMonthElement ConstructionPackageMonth { get; }
        public ConstructionPackageRevisionElement ConstructionPackageRevision { get; }
        public DisplayOrderElement DisplayOrder { get; }

        /// <summary>
        /// Fourteen parameters in property order. Newtonsoft binds them by name, so reordering them
        /// doesn't change how saved data reads, but a renamed parameter no longer receives its JSON
        /// value.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public PriceTableUnitPriceKindEntity(PriceTableStandardYearElement priceTableStandardYear, PriceTableStandardMonthElement priceTableStandardMonth, PriceTableStandardRevisionElement priceTableStandardRevision, PriceTableYearElement priceTableYear, PriceTableMonthElement priceTableMonth, PriceTableRevisionElement priceTableRevision, PriceTableOrdererCategoryCodeElement priceTableOrdererCategoryCode, YardstickYearElement yardstickYear, YardstickMonthElement yardstickMonth, YardstickRevisionElement yardstickRevision, ConstructionPackageYearElement constructionPackageYear, ConstructionPackageMonthElement constructionPackageMonth, ConstructionPackageRevisionElement constructionPackageRevision, DisplayOrderElement displayOrder)
        {
            PriceTableStandardYear = priceTableStandardYear;
            PriceTableStandardMonth = priceTableStandardMonth;
            PriceTableStandardRevision = priceTableStandardRevision;
            PriceTableYear = priceTableYear;
            PriceTableMonth = priceTableMonth;
            PriceTableRevision = priceTableRevision;
            PriceTableOrdererCategoryCode = priceTableOrdererCategoryCode;
            YardstickYear = yardstickYear;
            YardstickMonth = yardstickMonth;
            YardstickRevision = yardstickRevision;
            ConstructionPackageYear = constructionPackageYear;
            ConstructionPackageMonth = constructionPackageMonth;
            ConstructionPackageRevision = constructionPackageRevision;
            DisplayOrder = displayOrder;
        }
    }

    /// <summary>All the masters an estimate uses.</summary>
    public class UnitPriceKindEntity
    {
        /// <summary>
        /// List-valued masters start as empty sequences, so enumerating them before they are set
        /// yields nothing rather than throwing. A setter keeps the sequence it gets without copying
        /// it, and it accepts null.
        /// </summary>
        public IEnumerable<BasicUnitPriceUnitPriceKindEntity> BasicUnitPrices { get; set; } = Enumerable.Empty<BasicUnitPriceUnitPriceKindEntity>();
        /// <summary>
        /// Single-valued masters have no default and are null until set.
        /// </summary>
        public MachineLossUnitPriceKindEntity MachineLoss { get; set; }
        public IEnumerable<PriceTableStandardEntity> PriceTableStandards { get; set; } = Enumerable.Empty<PriceTableStandardEntity>();
        /// <summary>
        /// The setter takes any object. Nothing here requires it to be one of PriceTableStandards,
        /// and replacing PriceTableStandards leaves it unchanged.
        /// </summary>
        public PriceTableStandardEntity SelectedPriceTableStandard { get; set; }
        public IEnumerable<PriceTableUnitPriceKindEntity> PriceTables { get; set; } = Enumerable.Empty<PriceTableUnitPriceKindEntity>();
        public IEnumerable<ExpenseKindUnitPriceKindEntity> ExpenseKinds { get; set; } = Enumerable.Empty<ExpenseKindUnitPriceKindEntity>();
        /// <summary>
        /// As with SelectedPriceTableStandard, this class doesn't tie it to an entry of
        /// ExpenseKinds.
        /// </summary>
        public ExpenseKindUnitPriceKindEntity SelectedExpenseKind { get; set; }
        public IEnumerable<ReportUnitPriceKindEntity> Reports { get; set; } = Enumerable.Empty<ReportUnitPriceKindEntity>();
        /// <summary>
        /// StackArea, Correction, SiteClosingCorrection and ExpenseKindAggregate are single keys
        /// and are null until set.
        /// </summary>
        public StackAreaUnitPriceKindEntity StackArea { get; set; }
        public CorrectionUnitPriceKindEntity Correction { get; set; }
        public SiteClosingCorrectionUnitPriceKindEntity SiteClosingCorrection { get; set; }
        public ExpenseKindAggregateUnitPriceKindEntity ExpenseKindAggregate { get; set; }
    }
}
