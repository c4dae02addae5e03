/*
 * Builds small SQLite master files through their DAOs, then reads each back through the matching
 * DB library: expense kinds, expense kind aggregates, corrections, site closing corrections, unit
 * price kinds and price tables. Every test calls TestFiles.Reset first and creates only the files
 * it reads. DBFilePath builds each file's path from the same year, month, revision and category
 * keys that the library is opened with. One test reads a join across two files through an
 * in-memory connection that is given both paths.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Tests;
using Xunit;

namespace Privizo.SQLite.Tests
{
    public class ExpenseAndCorrectionTests
    {
        /// <summary>
        /// Short name for the token passed to every Insert.
        /// </summary>
        private static readonly CancellationToken None = CancellationToken.None;

        [SQLiteFact]
        public void ExpenseKindsAreReadWithHierarchyConstitutionsAndTheApplicationTypesTheUpdaterWrote()
        {
            TestFiles.Reset();
            TestFiles.CreateMaster(DBFilePath.GetExpenseKind("2024", "04", 1, "01"), (c, t) =>
            {
                new ExpenseKindDao(c, t).Insert(new[] { new ExpenseKindDBEntity { ExpenseKindCode = "E1", ExpenseKindName = "Common temporary works", UpdateDate = new DateTime(2024, 4, 1) } }, None).Wait();
                // Two nodes, a root category and E1 under it. SelectHierarchy yields one item for
                // them, the one that carries the category name.
                new ExpenseKindHierarchyDao(c, t).Insert(new[] { new ExpenseKindHierarchyDBEntity { Node = 1, ParentNode = 0, ElementType = 1, CategoryName = "Temporary" }, new ExpenseKindHierarchyDBEntity { Node = 2, ParentNode = 1, ElementType = 2, ExpenseKindCode = "E1" } }, None).Wait();
                new ExpenseKindConstitutionDao(c, t).Insert(new[] { new ExpenseKindConstitutionDBEntity { ExpenseKindCode = "E1", ConstitutionSequence = 1, ExpenseKindItemName = "Rate" } }, None).Wait();
                new ExpenseKindApplicationTypeDao(c, t).Insert(new[] { new ExpenseKindApplicationTypeDBEntity { ExpenseKindCode = "E1", Sequence = 1, ApplicationTypeName = "Civil" } }, None).Wait();
            });

            // Each library is opened with the keys the file was created with; a different key
            // would point at a file that does not exist.
            using (var library = new ExpenseKindDBLibrary("2024", "04", 1, "01"))
            {
                Assert.Equal("Common temporary works", library.Select("E1").ExpenseKindName);
                Assert.Equal("Temporary", Assert.Single(library.SelectHierarchy()).CategoryName);
            }

            using (var library = new ExpenseKindConstitutionDBLibrary("2024", "04", 1, "01"))
            {
                Assert.Equal("Rate", Assert.Single(library.Select("E1")).ExpenseKindItemName);
            }

            using (var library = new ExpenseKindApplicationTypesDBLibrary("2024", "04", 1, "01"))
            {
                Assert.Equal("Civil", Assert.Single(library.Select("E1")).ApplicationTypeName);
            }
        }

        [SQLiteFact]
        public void ExpenseKindAggregatesAreReadAlsoJoinedToTheBasicUnitPricesOfAnotherFile()
        {
            TestFiles.Reset();
            // CreateMaster returns the file path, which is kept for the joined DAO below.
            var aggregatePath = TestFiles.CreateMaster(DBFilePath.GetExpenseKindAggregate("2024", "04", 1), (c, t) =>
            {
                new ExpenseKindAggregateDao(c, t).Insert(new[] { new ExpenseKindAggregateDBEntity { ExpenseKindAggregateCode = "A1", ExpenseKindAggregateName = "Labour", DisplayOrder = 1 } }, None).Wait();
                new ExpenseKindAggregatePDFMatchingRegularExpressionDao(c, t).Insert(new[] { new ExpenseKindAggregatePDFMatchingRegularExpressionDBEntity { ExpenseKindAggregateRegexSequence = 1, ExpenseKindAggregateRegex = "^Lab", ExpenseKindAggregateCode = "A1" } }, None).Wait();
                new DetailToExpenseKindAggregateDao(c, t).Insert(new[] { new DetailToExpenseKindAggregateDBEntity { ExpenseKindAggregateCode = "A1", DefaultSetting = 1 } }, None).Wait();
            });
            // The basic unit price file holds only the link from B1 to aggregate A1.
            var basicUnitPricePath = TestFiles.CreateMaster(DBFilePath.GetBasicUnitPrice("2024", "04", 1, "01"), (c, t) =>
                new BasicUnitPriceToExpenseKindAggregateDao(c, t).Insert(new[] { new BasicUnitPriceToExpenseKindAggregateDBEntity { BasicUnitPriceCode = "B1", ExpenseKindAggregateCode = "A1", DefaultSetting = 1 } }, None).Wait());

            using (var library = new ExpenseKindAggregateDBLibrary("2024", "04", 1))
            {
                Assert.Equal("Labour", Assert.Single(library.Select()).ExpenseKindAggregateName);
                Assert.Equal("^Lab", Assert.Single(library.SelectPDFRegularExpressions()).ExpenseKindAggregateRegex);
                Assert.Equal("A1", Assert.Single(library.SelectClassificationsToExpenseKindAggregates()).ExpenseKindAggregateCode);
            }

            // The DAO gets both file paths and code B1, and returns the aggregate name stored in
            // the other file.
            using (var connection = new SQLiteConnection("Data Source=:memory:"))
            {
                connection.Open();
                var joined = new BasicUnitPriceToExpenseKindAggregateJoinedDao(connection).SelectList(aggregatePath, basicUnitPricePath, "B1");
                Assert.Equal("Labour", Assert.Single(joined).ExpenseKindAggregateName);
            }
        }

        [SQLiteFact]
        public void CorrectionAndSiteClosingCorrectionMastersAreRead()
        {
            TestFiles.Reset();
            // The correction code master takes no year keys, unlike the yearly correction file
            // below.
            TestFiles.CreateMaster(DBFilePath.GetCorrectionCode(), (c, t) =>
                new CorrectionCodeDao(c, t).Insert(new[] { new CorrectionCodeDBEntity { CorrectionCode = "K1", CorrectionName = "Night work", CanNotPDFMatching = true, PriorityOrder = 2 } }, None).Wait());
            TestFiles.CreateMaster(DBFilePath.GetCorrection("2024", "04", 1), (c, t) =>
            {
                new CorrectionDao(c, t).Insert(new[] { new CorrectionDBEntity { CorrectionCode = "K1", Priority = 5 } }, None).Wait();
                new CorrectionSelectionValueDao(c, t).Insert(new[] { new CorrectionSelectionValueDBEntity { CorrectionCode = "K1", SelectionSequence = 1, SelectionValue = "1.5" } }, None).Wait();
            });
            TestFiles.CreateMaster(DBFilePath.GetSiteClosingCorrectionAccomplishCode(), (c, t) =>
                new SiteClosingCorrectionAccomplishCodeDao(c, t).Insert(new[] { new SiteClosingCorrectionAccomplishCodeDBEntity { AccomplishCode = "AC", AccomplishName = "Done" } }, None).Wait());
            // The orderer category row enables the estimate area, which is checked after reading
            // it back.
            TestFiles.CreateMaster(DBFilePath.GetSiteClosingCorrectionOrdererCategory("2024", "04", 1), (c, t) =>
                new SiteClosingCorrectionOrdererCategoryDao(c, t).Upsert(new SiteClosingCorrectionOrdererCategoryDBEntity { SiteClosingCorrectionOrdererCategoryCode = "O", EstimateAreaEnabled = true }));
            // The site closing correction file is keyed by orderer category O as well as by year,
            // month and revision.
            TestFiles.CreateMaster(DBFilePath.GetSiteClosingCorrection("2024", "04", 1, "O"), (c, t) =>
            {
                new SiteClosingCorrectionDao(c, t).InsertSiteClosingCorrection(new[] { new SiteClosingCorrectionDBEntity { SiteClosingSection = 1, MarketUnitPriceCorrectionDisplayName = "Market" } }, None).Wait();
                new SiteClosingCorrectionDao(c, t).InsertSiteClosingCorrectionRate(new[] { new SiteClosingCorrectionRateDBEntity { SiteClosingSection = 1, AccomplishCode = "AC", CorrectionKindSequence = 1, CorrectionRate = 0.97m } }, None).Wait();
            });

            using (var library = new CorrectionCodeDBLibrary())
            {
                var code = Assert.Single(library.Select());
                // Compares three fields at once as a tuple.
                Assert.Equal(("Night work", true, 2), (code.CorrectionName, code.CanNotPDFMatching, code.PriorityOrder));
            }

            using (var library = new CorrectionDBLibrary("2024", "04", 1))
            {
                Assert.Equal(5, Assert.Single(library.Select()).Priority);
            }

            using (var library = new CorrectionSelectionValueDBLibrary("2024", "04", 1))
            {
                Assert.Equal("1.5", Assert.Single(library.Select()).SelectionValue);
            }

            using (var library = new SiteClosingCorrectionAccomplishCodeDBLibrary())
            {
                Assert.Equal("AC", Assert.Single(library.Select()).AccomplishCode);
            }

            using (var library = new SiteClosingCorrectionOrdererCategoryDBLibrary("2024", "04", 1))
            {
                Assert.True(library.Select("O").EstimateAreaEnabled);
                // A code that is not in the file returns null.
                Assert.Null(library.Select("X"));
            }

            using (var library = new SiteClosingCorrectionDBLibrary("2024", "04", 1, "O"))
            {
                Assert.Equal("Market", Assert.Single(library.SelectSiteClosingCorrections()).MarketUnitPriceCorrectionDisplayName);
                Assert.Equal(0.97m, Assert.Single(library.SelectRates()).CorrectionRate);
                // No expense rows were inserted.
                Assert.Empty(library.SelectExpenses());
            }
        }

        /// <summary>
        /// A unit price kind file points at other master revisions: basic unit price revision 2 and
        /// report category R. A price table kind for orderer O points at yardstick revision 3. Each
        /// file is read back through its library.
        /// </summary>
        [SQLiteFact]
        public void AUnitPriceKindResolvesIntoTheMasterVersionsAndPriceTableCategoriesItUses()
        {
            TestFiles.Reset();
            // The unit price kind path takes the category code first, then year, month and
            // revision; the libraries below use the same argument order.
            TestFiles.CreateMaster(DBFilePath.GetUnitPriceKind("01", "2024", "04", 1), (c, t) =>
            {
                new UnitPriceKindToBasicUnitPriceDao(c, t).Insert(new[] { new UnitPriceKindToBasicUnitPriceDBEntity { BasicUnitPriceYear = "2024", BasicUnitPriceMonth = "04", BasicUnitPriceRevision = 2, BasicUnitPriceCategoryCode = "01", Priority = 1 } }, None).Wait();
                new UnitPriceKindToReportDao(c, t).Insert(new[] { new UnitPriceKindToReportDBEntity { ReportYear = "2024", ReportMonth = "04", ReportRevision = 1, ReportCategoryCode = "R", Priority = 1 } }, None).Wait();
            });
            TestFiles.CreateMaster(DBFilePath.GetPriceTableOrdererCategory("2024", "04", 1), (c, t) =>
                new PriceTableOrdererCategoryDao(c, t).Upsert(new PriceTableOrdererCategoryDBEntity { PriceTableOrdererCategoryCode = "O", PriceTableOrdererCategoryName = "City" }));
            TestFiles.CreateMaster(DBFilePath.GetPriceTableKind("2024", "04", 1, "O"), (c, t) =>
                new PriceTableKindDao(c, t).Upsert(new PriceTableKindDBEntity { YardstickYear = "2024", YardstickMonth = "04", YardstickRevision = 3 }));
            TestFiles.CreateMaster(DBFilePath.GetPriceTableStandardCategory("2024", "04", 1, "O"), (c, t) =>
                new PriceTableStandardCategoryDao(c, t).Upsert(new PriceTableStandardCategoryDBEntity { PriceTableStandardCategoryCode = "S", PriceTableStandardCategoryName = "Roads" }));
            // The price table file is keyed by orderer category O and standard category S.
            TestFiles.CreateMaster(DBFilePath.GetPriceTable("2024", "04", 1, "O", "S"), (c, t) =>
                new PriceTableHierarchyDao(c, t).Insert(new[] { new PriceTableHierarchyDBEntity { Node = 1, ParentNode = 0, ElementType = 1, CategoryName = "Earth" } }, None).Wait());

            using (var library = new UnitPriceKindToBasicUnitPriceDBLibrary("01", "2024", "04", 1))
            {
                Assert.Equal(2, Assert.Single(library.Select()).BasicUnitPriceRevision);
            }

            using (var library = new UnitPriceKindToReportDBLibrary("01", "2024", "04", 1))
            {
                Assert.Equal("R", Assert.Single(library.Select()).ReportCategoryCode);
            }

            using (var library = new PriceTableOrdererCategoryDBLibrary("2024", "04", 1))
            {
                Assert.Equal("City", library.Select("O").PriceTableOrdererCategoryName);
            }

            using (var library = new PriceTableKindDBLibrary("2024", "04", 1, "O"))
            {
                Assert.Equal(3, library.Select().YardstickRevision);
            }

            using (var library = new PriceTableStandardCategoryDBLibrary("2024", "04", 1, "O"))
            {
                Assert.Equal("Roads", Assert.Single(library.Select()).PriceTableStandardCategoryName);
                // The parameterless Select lists every category; Select with a code returns that
                // one.
                Assert.Equal("Roads", library.Select("S").PriceTableStandardCategoryName);
            }

            using (var library = new PriceTableHierarchyDBLibrary("2024", "04", 1, "O", "S"))
            {
                Assert.Equal("Earth", Assert.Single(library.SelectAll()).CategoryName);
            }
        }
    }
}
