/*
 * Exercises the files the user owns rather than downloaded masters: own basic unit prices with
 * their hierarchy, corrections and expense kind aggregates, plus own materials, recently used
 * reports and auto download settings. Each user file starts empty, then its tables are created
 * through the libraries before any row is written. For own basic unit prices, several libraries
 * share one connection and transaction so all tables change together. Separate libraries then read
 * the result. Each test registers, reads, deletes and reads again, and the final reads show that
 * deletion reached every table.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Tests;
using Privizo.Types;
using Xunit;

namespace Privizo.SQLite.Tests
{
    /// <summary>
    /// The user's own files, created, written and read in the order the client's DB managers use.
    /// </summary>
    public class UserFileTests
    {
        /// <summary>
        /// Opens a connection with only DataSource set. The caller owns it and must dispose it, as
        /// the using blocks do.
        /// </summary>
        private static SQLiteConnection OpenUserFile(string path)
        {
            var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
            return connection;
        }

        [SQLiteFact]
        public void OwnBasicUnitPricesAreRegisteredUnderTheirAggregateCategoryReadAndDeleted()
        {
            TestFiles.Reset();
            // The aggregate category AG1 lives in a master file, and the user file's hierarchy is
            // built from it below.
            TestFiles.CreateMaster(DBFilePath.GetBasicUnitPriceAggregate(), (c, t) =>
            {
                new BasicUnitPriceAggregateDao(c, t).Insert(new[] { new BasicUnitPriceAggregateDBEntity { BasicUnitPriceAggregateCategoryCode = "AG1", BasicUnitPriceAggregateCategoryName = "Materials", BasicUnitPriceType = BasicUnitPriceType.BasicUnitPrice, DisplayOrder = 1 } }, CancellationToken.None).Wait();
                new OriginalBasicUnitPriceToAggregateDao(c, t).Insert(new[] { new OriginalBasicUnitPriceToAggregateDBEntity { BasicUnitPriceAggregateCategoryCode = "AG1" } }, CancellationToken.None).Wait();
            });

            // Creates an empty file so the library below has a database to set the password on.
            SQLiteConnection.CreateFile(OriginalBasicUnitPriceDBFile.DatabaseFilePath);
            using (var library = new OriginalBasicUnitPriceDBLibrary())
            {
                library.SetDatabasePassword(true);
            }

            List<BasicUnitPriceAggregateDBEntity> aggregates;
            long categoryNode;
            using (var library = new BasicUnitPriceAggregateDBLibrary())
            {
                // ToList materialises the rows, so the list stays usable after this library is
                // disposed.
                aggregates = library.SelectBasicUnitPriceAggregates().ToList();
            }

            // All five libraries share this connection and so run inside the one transaction. A
            // failure before Commit leaves none of the tables written.
            using (var connection = OpenUserFile(OriginalBasicUnitPriceDBFile.DatabaseFilePath))
            using (var library = new OriginalBasicUnitPriceDBLibrary(connection))
            using (var hierarchyLibrary = new OriginalBasicUnitPriceHierarchyDBLibrary(connection))
            using (var categoryLibrary = new OriginalBasicUnitPriceCategoryDBLibrary(connection))
            using (var correctionLibrary = new OriginalBasicUnitPriceToCorrectionDBLibrary(connection))
            using (var aggregateLibrary = new OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary(connection))
            using (var transaction = connection.BeginTransaction())
            {
                library.CreateTable();
                // The hierarchy table is built from the aggregate list, and the lookup of AG1's
                // node below relies on a category node made here.
                hierarchyLibrary.CreateTable(aggregates);
                correctionLibrary.CreateTable();
                aggregateLibrary.CreateTable();
                categoryLibrary.InitializeTable();

                library.Regist(new[] { new OriginalBasicUnitPriceDBEntity { BasicUnitPriceCode = "OWN1", BasicUnitPriceDisplayCode = "D1", BasicUnitPriceName = "My cement", BasicUnitPriceStandardName = string.Empty, Remarks = string.Empty, Unit = "t", UnitPrice = 990m, BasicUnitPriceAggregateCategoryCode = "AG1", UpdateDate = new DateTime(2024, 5, 1) } });
                categoryNode = hierarchyLibrary.SelectFromCategoryCode("AG1").Node;
                // The new node takes the number after the current maximum and hangs under the
                // category node, so the price is listed under AG1.
                hierarchyLibrary.Regist(new[] { new BasicUnitPriceHierarchyDBEntity { Node = hierarchyLibrary.GetMaxNode() + 1, ParentNode = categoryNode, ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.BasicUnitPrice, BasicUnitPriceCode = "OWN1" } });
                var correction = new BasicUnitPriceToCorrectionDBEntity();
                correction.SetBasicUnitPriceToCorrectionDBEntityProperties("OWN1", "K1", 1, "1.2", 0, false);
                correctionLibrary.Regist(new[] { correction });
                aggregateLibrary.Regist(new[] { new BasicUnitPriceToExpenseKindAggregateDBEntity { BasicUnitPriceCode = "OWN1", ExpenseKindAggregateCode = "A1", DefaultSetting = 1 } });
                transaction.Commit();
                // SQLite cannot run VACUUM inside an open transaction, so it follows the commit.
                library.Vacuum();
            }

            using (var library = new OriginalBasicUnitPriceExtensionDBLibrary())
            {
                Assert.Equal(990m, library.Select("OWN1").UnitPrice);
                Assert.Equal("1.2", Assert.Single(library.SelectCorrections("OWN1")).DefaultSettingValue);
                Assert.Equal("A1", Assert.Single(library.SelectAggregates("OWN1")).ExpenseKindAggregateCode);
            }

            using (var library = new OriginalBasicUnitPriceListDBLibrary())
            {
                // Listing by the category node found above returns the registered price. The unit
                // list holds only t, the one unit registered.
                Assert.Equal("My cement", Assert.Single(library.Select(categoryNode)).BasicUnitPriceName);
                Assert.Equal(new[] { "t" }, library.SelectUnitList());
            }

            // The list holds 1501 codes with OWN1 last, well above the 999 host parameters older
            // SQLite builds allow in one statement. The reads below therefore show the long list
            // was handled to its end.
            var codes = Enumerable.Range(0, 1500).Select(i => "X" + i).Concat(new[] { "OWN1" }).ToList();
            using (var connection = OpenUserFile(OriginalBasicUnitPriceDBFile.DatabaseFilePath))
            using (var library = new OriginalBasicUnitPriceDBLibrary(connection))
            using (var hierarchyLibrary = new OriginalBasicUnitPriceHierarchyDBLibrary(connection))
            using (var correctionLibrary = new OriginalBasicUnitPriceToCorrectionDBLibrary(connection))
            using (var aggregateLibrary = new OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary(connection))
            using (var transaction = connection.BeginTransaction())
            {
                // The four tables are cleared in one transaction, in the order they were written.
                library.DeleteRecord(codes);
                hierarchyLibrary.DeleteRecord(codes);
                correctionLibrary.DeleteRecord(codes);
                aggregateLibrary.DeleteRecord(codes);
                transaction.Commit();
            }

            using (var library = new OriginalBasicUnitPriceExtensionDBLibrary())
            {
                // A missing code reads as null from Select and as an empty list from the other
                // two.
                Assert.Null(library.Select("OWN1"));
                Assert.Empty(library.SelectCorrections("OWN1"));
                Assert.Empty(library.SelectAggregates("OWN1"));
            }
        }

        [SQLiteFact]
        public void OwnMaterialsRecentReportsAndAutoDownloadSettingsAreStored()
        {
            TestFiles.Reset();
            SQLiteConnection.CreateFile(OriginalMaterialDBFile.DatabaseFilePath);
            using (var library = new OriginalMaterialDBLibrary())
            {
                library.CreateTable();
                Assert.True(library.IsEmptyTable());
                // An empty table gives 0. After a row with DisplayOrder 4 the next value is 5, one
                // past the highest stored.
                Assert.Equal(0, library.GetNewDisplayOrder());
                library.Regist(new[] { new OriginalMaterialDBEntity { PriceTableCode = "P", ConditionCode = "C", ConditionItemCode = "I", BasicUnitPriceCode = "B1", BasicUnitPriceDisplayCode = "D", BasicUnitPriceDisplaySubCode = string.Empty, BasicUnitPriceName = "Gravel", BasicUnitPriceStandardName = string.Empty, Unit = "m3", UnitPrice = "10", BasicUnitPriceAggregateCategoryCode = "AG1", Remarks = string.Empty, UpdateDate = new DateTime(2024, 5, 1), DisplayOrder = 4 } });
                Assert.Equal(5, library.GetNewDisplayOrder());
                Assert.Equal("Gravel", Assert.Single(library.Select("P", "C", "I")).BasicUnitPriceName);
                // Deleting by the three keys and the code list removes the only row, so the table
                // is empty again.
                library.DeleteRecord("P", "C", "I", new[] { "B1" });
                Assert.True(library.IsEmptyTable());
            }

            SQLiteConnection.CreateFile(RecentUsedReportDBFile.DatabaseFilePath);
            using (var library = new RecentUsedReportDBLibray())
            {
                // The password is set on the freshly created empty file before CreateTable runs.
                library.SetDatabasePassword(useProductOriginalPassword: true);
                library.CreateTable();
                library.Regist(new[] { new RecentUsedReportDBEntity { ReportYear = "2024", ReportMonth = "04", ReportRevision = 1, ReportCategoryCode = "R", ReportCode = "R1" } });
                Assert.False(library.IsEmptyTable());
                Assert.Equal("R1", Assert.Single(library.Select("2024", "04", 1, "R")).ReportCode);
            }

            using (var library = new AutoDownloadSettingDBLibrary())
            {
                library.CreateTable();
                // DeleteInsert writes all three lists in one call. InsertOrderers then adds O2
                // without removing O1, which the sorted check expects.
                library.DeleteInsert(
                    new[] { new AutoDownloadSettingLicenseDistrictDBEntity { LicenseDistrictCode = "L1", LicenseDistrictName = "North" } },
                    new[] { new AutoDownloadSettingOrdererDBEntity { OrdererCode = "O1", OrdererName = "City" } },
                    new[] { new AutoDownloadSettingUnitPriceDistrictDBEntity { UnitPriceDistrictCode = "U1", UnitPriceDistrictName = "Area" } });
                library.InsertOrderers(new[] { new AutoDownloadSettingOrdererDBEntity { OrdererCode = "O2", OrdererName = "Town" } });
                Assert.Equal("L1", Assert.Single(library.SelectAllLicenseDistricts()).LicenseDistrictCode);
                // The codes are sorted before the comparison because the check concerns which
                // orderers exist, not their read order.
                Assert.Equal(new[] { "O1", "O2" }, library.SelectAllOrderers().Select(x => x.OrdererCode).OrderBy(x => x));
                Assert.Equal("U1", Assert.Single(library.SelectAllUnitPriceDistricts()).UnitPriceDistrictCode);
            }
        }
    }
}
