/*
 * Writes one or more rows through each SQLite code-first context and disposes it. It then opens a
 * fresh context of the same type to read the rows back, so each assertion sees what reached
 * storage rather than tracked objects. A second test adds two own price tables with child rows,
 * deletes one by code and checks that its children go with it while the other stays. Both tests
 * start from TestFiles.Reset. The reads use Single, which throws unless a table holds exactly one
 * row, so leftover rows from an earlier run fail the test.
 */
using System;
using System.Linq;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.Tests;
using Privizo.Types;
using Xunit;

namespace Privizo.SQLite.Tests
{
    public class UserStoreTests
    {
        [SQLiteFact]
        public void EachStoreSavesAndReadsItsRowsInANewFile()
        {
            TestFiles.Reset();
            // The same instant is stored in two stores and compared back from both, so a DateTime
            // round trip that drops or shifts any part of it shows up.
            var now = new DateTime(2024, 5, 1, 10, 30, 0);

            using (var db = new RecentFileDBContext())
            {
                db.RecentFiles.Add(new RecentFileDBEntity { FilePath = "a.prz", ConstructionPrice = "100", UpdateDate = now });
                db.SaveChanges();
            }

            using (var db = new ProductKeyDBContext())
            {
                // default(LicenseKind) is the enum's zero value; only the key text is checked on
                // read.
                db.ProductKeys.Add(new ProductKeyDBEntity("KEY-1", default(LicenseKind)));
                // Saved through the async path and blocked on with Wait; a failure surfaces here
                // as an AggregateException.
                db.SaveChangesAsync().Wait();
            }

            using (var db = new PriceTableLearningDbContext())
            {
                // One context holds both learning tables; the mode and condition rows share the
                // same key values here, and each is read back from its own set.
                db.PriceTableLearningModes.Add(new PriceTableLearningModeDBEntity { Year = "2024", Month = "04", Revision = 1, OrdererCategoryCode = "O", StandardCategoryCode = "S", PriceTableCode = "P", Mode = 2, UpdateDate = "2024/05/01" });
                db.PriceTableLearningConditions.Add(new PriceTableLearningConditionDBEntity { Year = "2024", Month = "04", Revision = 1, OrdererCategoryCode = "O", StandardCategoryCode = "S", PriceTableCode = "P", ConditionCode = "C", Node = 3, TextInputValue = "x" });
                db.SaveChanges();
            }

            using (var db = new ExpenseKindLearningDbContext())
            {
                db.ExpenseKindLearningModes.Add(new ExpenseKindLearningModeDBEntity { ExpenseKindYear = "2024", ExpenseKindMonth = "04", ExpenseKindRevision = 1, ExpenseKindCategoryCode = "01", ExpenseKindCode = "E", Mode = 1 });
                db.SaveChanges();
            }

            using (var db = new RecentStackHistoryDbContext())
            {
                db.PriceTableRecentStackHistorySettings.Add(new PriceTableRecentStackHistorySettingDBEntity { Sequence = 1, MaxItems = 20 });
                db.PriceTableRecentStackedItems.Add(new PriceTableRecentStackedItemDBEntity { Code = "P", DisplayCode = "D", Kind = 1, LatestStackedDateTime = now });
                db.SaveChanges();
            }

            using (var db = new UnitDBContext())
            {
                db.Units.Add(new OriginalUnitDbEntity { Unit = "m2", DisplayOrder = 1 });
                db.RecentUnits.Add(new RecentUnitDbEntity { Unit = "t", DisplayOrder = 1 });
                db.SaveChanges();
            }

            using (var db = new RecentFileDBContext())
            {
                var file = db.RecentFiles.Single();
                // Tuple equality checks path, price and time in one assertion; DateTime equality
                // compares ticks, so the stored time must come back exactly.
                Assert.Equal(("a.prz", "100", now), (file.FilePath, file.ConstructionPrice, file.UpdateDate));
            }

            using (var db = new ProductKeyDBContext())
            {
                Assert.Equal("KEY-1", db.ProductKeys.Single().ProductKey);
            }

            using (var db = new PriceTableLearningDbContext())
            {
                Assert.Equal(2, db.PriceTableLearningModes.Single(x => x.PriceTableCode == "P").Mode);
                Assert.Equal(3, db.PriceTableLearningConditions.Single().Node);
            }

            using (var db = new ExpenseKindLearningDbContext())
            {
                Assert.Equal("E", db.ExpenseKindLearningModes.Single().ExpenseKindCode);
            }

            using (var db = new RecentStackHistoryDbContext())
            {
                Assert.Equal(20, db.PriceTableRecentStackHistorySettings.Single().MaxItems);
                Assert.Equal(now, db.PriceTableRecentStackedItems.Single().LatestStackedDateTime);
                // Vacuum runs on an open context after the reads; the test only requires that it
                // does not throw, and the unit store is still read afterwards.
                db.Vacuum();
            }

            using (var db = new UnitDBContext())
            {
                // Each table yields only its own value, so Units and RecentUnits are shown to be
                // separate tables even though both rows use DisplayOrder 1.
                Assert.Equal(new[] { "m2" }, db.Units.Select(x => x.Unit).ToArray());
                Assert.Equal(new[] { "t" }, db.RecentUnits.Select(x => x.Unit).ToArray());
            }
        }

        [SQLiteFact]
        public void OwnPriceTablesAreSavedReadAndDeletedWithTheirRows()
        {
            TestFiles.Reset();

            using (var db = new OriginalPriceTableDbContext())
            {
                db.OriginalPriceTables.Add(new OriginalPriceTableDBEntity { PriceTableCode = "P1", PriceTableName = "Own", PriceTableType = 1, Unit = "m", UpdateDate = new DateTime(2024, 5, 1), DisplayOrder = 1 });
                // P2 leaves PriceTableType and Unit unset and has no constitution rows, so it is
                // the row that must survive the delete of P1.
                db.OriginalPriceTables.Add(new OriginalPriceTableDBEntity { PriceTableCode = "P2", PriceTableName = "Other", UpdateDate = new DateTime(2024, 5, 1), DisplayOrder = 2 });
                db.OriginalUnitPriceTableConstitutions.Add(new OriginalUnitPriceTableConstitutionDBEntity { PriceTableCode = "P1", ConstitutionSequence = 1, ConstitutionName = "Labour" });
                db.OriginalUnitPriceTableConstitutionQuantities.Add(new OriginalUnitPriceTableConstitutionQuantityDBEntity { PriceTableCode = "P1", ConstitutionSequence = 1, Formula = "2" });
                db.OriginalConstructionPackageFormulas.Add(new OriginalConstructionPackageFormulaDBEntity { ConstructionPackageYear = "2024", ConstructionPackageMonth = "04", ConstructionPackageRevision = 1, ConstructionPackageOrdererCategoryCode = "O", ConstructionPackageStandardCategoryCode = "S", FormulaType = 1, FormulaSequence = 1, Formula = "[Ps]" });
                db.SaveChanges();
            }

            using (var db = new OriginalPriceTableDbContext())
            {
                // ToYardstick carries PriceTableName into YardstickName, so "Own" comes back as
                // the yardstick's name.
                Assert.Equal("Own", db.OriginalPriceTables.Single(x => x.PriceTableCode == "P1").ToYardstick().YardstickName);
                Assert.Equal("2", db.OriginalUnitPriceTableConstitutionQuantities.Single().Formula);
                Assert.Equal("[Ps]", db.OriginalConstructionPackageFormulas.Single().ToFormulaDBEntity().Formula);

                // Delete takes a list of codes; only P1 is passed, and the change is written by
                // the SaveChanges that follows.
                db.Delete(new[] { "P1" });
                db.SaveChanges();
                db.Vacuum();
            }

            using (var db = new OriginalPriceTableDbContext())
            {
                Assert.Equal("P2", db.OriginalPriceTables.Single().PriceTableCode);
                // Both child sets held only P1 rows, so they are expected empty after its
                // deletion.
                Assert.Empty(db.OriginalUnitPriceTableConstitutions);
                Assert.Empty(db.OriginalUnitPriceTableConstitutionQuantities);
                // IsExistTable checks that the named table is still there after the delete, save
                // and vacuum.
                Assert.True(db.IsExistTable("M_OriginalConstructionPackageContitutionRateItems"));
            }
        }
    }
}
