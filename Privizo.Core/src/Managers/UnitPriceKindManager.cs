/*
 * Fills a construction's unit price kind settings from the local database, using its unit price
 * district code and its unit price kind year, month and revision as the lookup key.
 * SetUnitPriceKind is the only entry point and runs eleven steps in a fixed order. Each step reads
 * rows through a disposable DB library, wraps every column in its element type and writes the
 * result onto Construction.UnitPriceKind or Construction.BasicUnitPriceUnits. The unit list step
 * reads back the basic unit prices written by the step before it. Each price table row also needs
 * a second lookup for its yardstick and construction package versions.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// Holds no state of its own beyond the construction it was built with, so every call rereads
    /// the database and overwrites what an earlier call wrote.
    /// </summary>
    public sealed class UnitPriceKindManager : BaseManager
    {
        #region Properties
        /// <summary>
        /// Both the input and the output: the DB steps read its district code and UnitPriceYear
        /// fields, and every Set step writes into its UnitPriceKind.
        /// </summary>
        public ConstructionEntity Construction { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Only stores the reference; no database access happens until SetUnitPriceKind is called,
        /// so UnitPriceDistrictCode and UnitPriceYear must already be set on the construction by
        /// then.
        /// </summary>
        public UnitPriceKindManager(ConstructionEntity construction)
        {
            Construction = construction;
        }
        #endregion

        #region Method
        /// <summary>
        /// The order matters: SetBaseUnitPriceUnits reads the BasicUnitPrices written by the first
        /// step, so swapping those two would build units from stale or missing data. An exception
        /// in any step stops the sequence, so later settings keep their old values while earlier
        /// ones are already replaced.
        /// </summary>
        public void SetUnitPriceKind()
        {
            SetUnitPriceKindToBasicUnitPrice();
            SetBaseUnitPriceUnits();
            SetUnitPriceKindToMachineLoss();
            SetUnitPriceKindToPriceTableStandards();
            SetUnitPriceKindToPriceTables();
            SetUnitPriceKindToExpenseKind();
            SetUnitPriceKindToReport();
            SetUnitPriceKindToStackArea();
            SetUnitPriceKindToCorrection();
            SetUnitPriceKindToSiteClosingCorrection();
            SetUnitPriceKindToExpenseKindAggregate();
        }

        /// <summary>
        /// Keeps the rows in the order the library returns them; nothing here sorts or removes
        /// duplicates.
        /// </summary>
        private void SetUnitPriceKindToBasicUnitPrice()
        {
            var result = new List<BasicUnitPriceUnitPriceKindEntity>();

            var unitPriceKindToBasicUnitPrices = this.GetUnitPriceKindsToBasicUnitPrices();
            foreach (var dbEntity in unitPriceKindToBasicUnitPrices)
            {
                result.Add(new BasicUnitPriceUnitPriceKindEntity(
                    new BasicUnitPriceYearElement(dbEntity.BasicUnitPriceYear),
                    new BasicUnitPriceMonthElement(dbEntity.BasicUnitPriceMonth),
                    new BasicUnitPriceRevisionElement(dbEntity.BasicUnitPriceRevision),
                    new BasicUnitPriceCategoryCodeElement(dbEntity.BasicUnitPriceCategoryCode)
                ));
            }
            this.Construction.UnitPriceKind.BasicUnitPrices = result;
        }

        /// <summary>
        /// Public, so it can be rerun on its own, but it only sees what is already in
        /// Construction.UnitPriceKind.BasicUnitPrices; call it after those are loaded.
        /// </summary>
        public void SetBaseUnitPriceUnits()
        {
            List<string> result = new List<string>();
            // An empty BasicUnitPrices list gives an empty unit array rather than an error.
            foreach (var x in this.Construction.UnitPriceKind.BasicUnitPrices)
            {
                var year = x.BasicUnitPriceYear.Value;
                var month = x.BasicUnitPriceMonth.Value;
                var revision = x.BasicUnitPriceRevision.Value;
                var category = x.BasicUnitPriceCategoryCode.Value;

                // Opens one library per basic unit price version and disposes it before moving to
                // the next, so the number of opens grows with the number of versions.
                using (var dbLibrary = new BasicUnitPriceListDBLibrary(year, month, revision, category))
                {
                    var list = dbLibrary.SelectUnitList();
                    foreach (var unit in list)
                    {
                        // Merges units across all versions without duplicates and drops null,
                        // empty or whitespace-only entries. For example, lists ["m", "kg", ""] and
                        // ["kg", "t"] give "m", "kg", "t" before sorting. The Contains check is a
                        // linear scan, so the cost grows with the square of the distinct unit
                        // count.
                        if (!result.Contains(unit) && !string.IsNullOrWhiteSpace(unit))
                        {
                            result.Add(unit);
                        }
                    }
                }
            }
            // Sorts with the default string comparer, so the earlier example ends as "kg", "m",
            // "t" regardless of which version listed a unit first.
            result.Sort();
            Construction.BasicUnitPriceUnits = result.ToArray();
        }


        /// <summary>
        /// Expects exactly one row; if the library returns null, reading its fields throws before
        /// anything is assigned.
        /// </summary>
        private void SetUnitPriceKindToMachineLoss()
        {
            var unitPriceKindToMachineLoss = this.GetUnitPriceKindsToMachineLoss();
            this.Construction.UnitPriceKind.MachineLoss = new MachineLossUnitPriceKindEntity(
                new MachineLossYearElement(unitPriceKindToMachineLoss.MachineLossYear),
                new MachineLossMonthElement(unitPriceKindToMachineLoss.MachineLossMonth),
                new MachineLossRevisionElement(unitPriceKindToMachineLoss.MachineLossRevision),
                new MachineLossCategoryCodeElement(unitPriceKindToMachineLoss.MachineLossCategoryCode)
            );
        }

        /// <summary>
        /// The only list step that reorders its rows and the only one that fails on an empty
        /// result.
        /// </summary>
        private void SetUnitPriceKindToPriceTableStandards()
        {
            var result = new List<PriceTableStandardEntity>();

            var unitPriceKindToPriceTableStandards = this.GetUnitPriceKindsToPriceTableStandards();
            foreach (var dbEntity in unitPriceKindToPriceTableStandards)
            {
                result.Add(new PriceTableStandardEntity(
                    new PriceTableStandardYearElement(dbEntity.PriceTableStandardYear),
                    new PriceTableStandardMonthElement(dbEntity.PriceTableStandardMonth),
                    new PriceTableStandardRevisionElement(dbEntity.PriceTableStandardRevision)
                ));
            }

            // Stops the whole SetUnitPriceKind sequence when no standard exists for this district
            // and version, so price tables and every later step are not loaded.
            if (!result.Any()) { throw new Exception("代価表基準が取得できない"); }
            // Sorts newest first by year, then month, then revision. For example, rows (2, 4, 1),
            // (2, 10, 0) and (1, 12, 2) become (2, 10, 0), (2, 4, 1), (1, 12, 2); month is
            // compared only when years tie, and revision only when both tie.
            this.Construction.UnitPriceKind.PriceTableStandards = result
                .OrderByDescending(x => x.PriceTableStandardYear.Value)
                .ThenByDescending(x => x.PriceTableStandardMonth.Value)
                .ThenByDescending(x => x.PriceTableStandardRevision.Value)
                .ToArray();
            // Because of the sort above, this picks the newest standard, (2, 10, 0) in that
            // example; First cannot fail here because the empty case already threw.
            this.Construction.UnitPriceKind.SelectedPriceTableStandard = this.Construction.UnitPriceKind.PriceTableStandards.First();
        }

        /// <summary>
        /// Each row keeps its own standard version alongside its price table version, so tables
        /// from several standards can sit in one list.
        /// </summary>
        private void SetUnitPriceKindToPriceTables()
        {
            var result = new List<PriceTableUnitPriceKindEntity>();

            var unitPriceKindToPriceTables = this.GetUnitPriceKindsToPriceTables();
            foreach (var dbEntity in unitPriceKindToPriceTables)
            {
                // Runs one extra database lookup per row, keyed by that row's price table year,
                // month, revision and orderer category code. It supplies the yardstick and
                // construction package versions, which are not on the row itself; a null result
                // would throw when its fields are read below.
                var priceTableKind = this.GetPriceTableKinds(
                    new PriceTableYearElement(dbEntity.PriceTableYear),
                    new PriceTableMonthElement(dbEntity.PriceTableMonth),
                    new PriceTableRevisionElement(dbEntity.PriceTableRevision),
                    new PriceTableOrdererCategoryCodeElement(dbEntity.PriceTableOrdererCategoryCode)
                );
                result.Add(new PriceTableUnitPriceKindEntity(
                    new PriceTableStandardYearElement(dbEntity.PriceTableStandardYear),
                    new PriceTableStandardMonthElement(dbEntity.PriceTableStandardMonth),
                    new PriceTableStandardRevisionElement(dbEntity.PriceTableStandardRevision),
                    new PriceTableYearElement(dbEntity.PriceTableYear),
                    new PriceTableMonthElement(dbEntity.PriceTableMonth),
                    new PriceTableRevisionElement(dbEntity.PriceTableRevision),
                    new PriceTableOrdererCategoryCodeElement(dbEntity.PriceTableOrdererCategoryCode),
                    new YardstickYearElement(priceTableKind.YardstickYear),
                    new YardstickMonthElement(priceTableKind.YardstickMonth),
                    new YardstickRevisionElement(priceTableKind.YardstickRevision),
                    new ConstructionPackageYearElement(priceTableKind.ConstructionPackageYear),
                    new ConstructionPackageMonthElement(priceTableKind.ConstructionPackageMonth),
                    new ConstructionPackageRevisionElement(priceTableKind.ConstructionPackageRevision),
                    new DisplayOrderElement(dbEntity.DisplayOrder)
                ));
            }
            // Keeps database order; DisplayOrder is only stored and is not used for sorting here.
            this.Construction.UnitPriceKind.PriceTables = result;
        }

        /// <summary>
        /// Unlike the price table standards, these rows are not sorted, so the default choice
        /// depends on the order the library returns them in.
        /// </summary>
        private void SetUnitPriceKindToExpenseKind()
        {
            var result = new List<ExpenseKindUnitPriceKindEntity>();

            var unitPriceKindToExpenseKinds = this.GetUnitPriceKindsToExpenseKinds();
            foreach (var dbEntity in unitPriceKindToExpenseKinds)
            {
                result.Add(new ExpenseKindUnitPriceKindEntity(
                    new ExpenseKindYearElement(dbEntity.ExpenseKindYear),
                    new ExpenseKindMonthElement(dbEntity.ExpenseKindMonth),
                    new ExpenseKindRevisionElement(dbEntity.ExpenseKindRevision),
                    new ExpenseKindCategoryCodeElement(dbEntity.ExpenseKindCategoryCode)
                ));
            }
            this.Construction.UnitPriceKind.ExpenseKinds = result;
            // Defaults the selection to the first row as returned. With no rows, ElementAt(0)
            // throws after ExpenseKinds has already been set to the empty list. The selected item
            // is the same object as the list's first element.
            this.Construction.UnitPriceKind.SelectedExpenseKind = result.ElementAt(0);
        }

        /// <summary>
        /// Stores the rows in database order with no default selection.
        /// </summary>
        private void SetUnitPriceKindToReport()
        {
            var result = new List<ReportUnitPriceKindEntity>();

            var unitPriceKindToReports = GetUnitPriceKindsToReports();
            foreach (var dbEntity in unitPriceKindToReports)
            {
                result.Add(new ReportUnitPriceKindEntity(
                    new ReportYearElement(dbEntity.ReportYear),
                    new ReportMonthElement(dbEntity.ReportMonth),
                    new ReportRevisionElement(dbEntity.ReportRevision),
                    new ReportCategoryCodeElement(dbEntity.ReportCategoryCode)
                ));
            }
            this.Construction.UnitPriceKind.Reports = result;
        }

        /// <summary>
        /// Expects a single row; a null result throws when its fields are read.
        /// </summary>
        private void SetUnitPriceKindToStackArea()
        {
            var unitPriceKindToStackArea = this.GetUnitPriceKindsToStackArea();
            this.Construction.UnitPriceKind.StackArea = new StackAreaUnitPriceKindEntity(
                new StackAreaYearElement(unitPriceKindToStackArea.StackAreaYear),
                new StackAreaMonthElement(unitPriceKindToStackArea.StackAreaMonth),
                new StackAreaRevisionElement(unitPriceKindToStackArea.StackAreaRevision),
                new StackAreaOrdererCategoryCodeElement(unitPriceKindToStackArea.StackAreaOrdererCategoryCode)
            );
        }

        /// <summary>
        /// Like the stack area step, one row is required and a null result throws.
        /// </summary>
        private void SetUnitPriceKindToCorrection()
        {
            var unitPriceKindToCorrection = this.GetUnitPriceKindsToCorrection();
            this.Construction.UnitPriceKind.Correction = new CorrectionUnitPriceKindEntity(
                new CorrectionYearElement(unitPriceKindToCorrection.CorrectionYear),
                new CorrectionMonthElement(unitPriceKindToCorrection.CorrectionMonth),
                new CorrectionRevisionElement(unitPriceKindToCorrection.CorrectionRevision)
            );
        }

        /// <summary>
        /// The only single-row step that accepts a missing row.
        /// </summary>
        private void SetUnitPriceKindToSiteClosingCorrection()
        {
            var unitPriceKindToSiteClosingCorrection = GetUnitPriceKindToSiteClosingCorrection();
            // Returns without touching SiteClosingCorrection, so whatever value it already had is
            // kept rather than cleared.
            if (unitPriceKindToSiteClosingCorrection == null) { return; }
            this.Construction.UnitPriceKind.SiteClosingCorrection = new SiteClosingCorrectionUnitPriceKindEntity(
                new SiteClosingCorrectionYearElement(unitPriceKindToSiteClosingCorrection.SiteClosingCorrectionYear),
                new SiteClosingCorrectionMonthElement(unitPriceKindToSiteClosingCorrection.SiteClosingCorrectionMonth),
                new SiteClosingCorrectionRevisionElement(unitPriceKindToSiteClosingCorrection.SiteClosingCorrectionRevision),
                new SiteClosingCorrectionOrdererCategoryCodeElement(unitPriceKindToSiteClosingCorrection.SiteClosingCorrectionOrdererCategoryCode)
            );
        }

        /// <summary>
        /// Last step; it runs only if every earlier step succeeded, and a null row throws here.
        /// </summary>
        private void SetUnitPriceKindToExpenseKindAggregate()
        {
            var unitPriceKindToExpenseKindAggregate = this.GetUnitPriceKindsToExpenseKindAggregate();
            this.Construction.UnitPriceKind.ExpenseKindAggregate = new ExpenseKindAggregateUnitPriceKindEntity(
                new ExpenseKindAggregateYearElement(unitPriceKindToExpenseKindAggregate.ExpenseKindAggregateYear),
                new ExpenseKindAggregateMonthElement(unitPriceKindToExpenseKindAggregate.ExpenseKindAggregateMonth),
                new ExpenseKindAggregateRevisionElement(unitPriceKindToExpenseKindAggregate.ExpenseKindAggregateRevision)
            );
        }
        #endregion

        #region DB
        /// <summary>
        /// Every DB helper below uses the same four-part key taken from the construction and
        /// disposes its library when Select returns.
        /// </summary>
        private IEnumerable<UnitPriceKindToBasicUnitPriceDBEntity> GetUnitPriceKindsToBasicUnitPrices()
        {
            using (var dbLibrary = new UnitPriceKindToBasicUnitPriceDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        /// <summary>
        /// Returns a single entity rather than a list; callers decide whether a null result is
        /// allowed.
        /// </summary>
        private UnitPriceKindToMachineLossDBEntity GetUnitPriceKindsToMachineLoss()
        {
            using (var dbLibrary = new UnitPriceKindToMachineLossDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        private IEnumerable<UnitPriceKindToPriceTableStandardDBEntity> GetUnitPriceKindsToPriceTableStandards()
        {
            using (var dbLibrary = new UnitPriceKindToPriceTableStandardDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        private IEnumerable<UnitPriceKindToPriceTableDBEntity> GetUnitPriceKindsToPriceTables()
        {
            using (var dbLibrary = new UnitPriceKindToPriceTableDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        private IEnumerable<UnitPriceKindToExpenseKindDBEntity> GetUnitPriceKindsToExpenseKinds()
        {
            using (var dbLibrary = new UnitPriceKindToExpenseKindDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        private IEnumerable<UnitPriceKindToReportDBEntity> GetUnitPriceKindsToReports()
        {
            using (var dbLibrary = new UnitPriceKindToReportDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        private UnitPriceKindToStackAreaDBEntity GetUnitPriceKindsToStackArea()
        {
            using (var dbLibrary = new UnitPriceKindToStackAreaDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        private UnitPriceKindToCorrectionDBEntity GetUnitPriceKindsToCorrection()
        {
            using (var dbLibrary = new UnitPriceKindToCorrectionDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        /// <summary>
        /// Same key as the others; its caller is the only one that checks for a null result.
        /// </summary>
        private UnitPriceKindToSiteClosingCorrectionDBEntity GetUnitPriceKindToSiteClosingCorrection()
        {
            using (var dbLibrary = new UnitPriceKindToSiteClosingCorrectionDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.
                UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        private UnitPriceKindToExpenseKindAggregateDBEntity GetUnitPriceKindsToExpenseKindAggregate()
        {
            using (var dbLibrary = new UnitPriceKindToExpenseKindAggregateDBLibrary(
                this.Construction.UnitPriceDistrictCode.Value,
                this.Construction.UnitPriceYear.UnitPriceKindYear.Value,
                this.Construction.UnitPriceYear.UnitPriceKindMonth.Value,
                this.Construction.UnitPriceYear.UnitPriceKindRevision.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        /// <summary>
        /// Keyed by a price table version instead of the construction's district and version, so it
        /// can be called once per price table row with different values.
        /// </summary>
        private PriceTableKindDBEntity GetPriceTableKinds(PriceTableYearElement priceTableYear, PriceTableMonthElement priceTableMonth, PriceTableRevisionElement priceTableRevision, PriceTableOrdererCategoryCodeElement priceTableOrdererCategoryCode)
        {
            using (var dbLibrary = new PriceTableKindDBLibrary(
                priceTableYear.Value,
                priceTableMonth.Value,
                priceTableRevision.Value,
                priceTableOrdererCategoryCode.Value
            ))
            {
                return dbLibrary.Select();
            }
        }
        #endregion
    }
}
