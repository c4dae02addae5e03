/*
 * Builds one downloaded basic unit price SQLite file for 2024 month 04 revision 1 category 01,
 * then reads it through the DB libraries and the list DAO. Each test resets the test files and
 * builds the file again, so the two tests do not depend on each other.
 */
using System;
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
    public class BasicUnitPriceTests
    {
        /// <summary>
        /// Two prices, B1 and B2. B1 has two detail rows, a rounding setting, a sundry expense rate
        /// and a correction link; B2 has one detail and nothing else. This difference is what the
        /// null checks rely on.
        /// </summary>
        private static void CreateBasicUnitPriceFile()
        {
            // CreateMaster passes a connection and a transaction to the callback. Each DAO Insert
            // returns a task, which is waited on so the rows are written before the callback
            // returns.
            TestFiles.CreateMaster(DBFilePath.GetBasicUnitPrice("2024", "04", 1, "01"), (c, t) =>
            {
                new BasicUnitPriceDao(c, t).Insert(new[]
                {
                    new BasicUnitPriceDBEntity { BasicUnitPriceCode = "B1", BasicUnitPriceDisplayCode = "D1", BasicUnitPriceName = "Abc Cement", BasicUnitPriceNameKana = "k", DisplayOrder = 1 },
                    new BasicUnitPriceDBEntity { BasicUnitPriceCode = "B2", BasicUnitPriceDisplayCode = "D2", BasicUnitPriceName = "Sand", DisplayOrder = 2 },
                }, CancellationToken.None).Wait();
                new BasicUnitPriceDetailDao(c, t).Insert(new[]
                {
                    new BasicUnitPriceDetailDBEntity { BasicUnitPriceCode = "B1", BasicUnitPriceSequence = 1, Unit = "t", UnitPrice = 1234.5m, UpdateDate = new DateTime(2024, 4, 1) },
                    new BasicUnitPriceDetailDBEntity { BasicUnitPriceCode = "B1", BasicUnitPriceSequence = 2, Unit = "kg", UnitPrice = 1.5m, UpdateDate = new DateTime(2024, 4, 1) },
                    new BasicUnitPriceDetailDBEntity { BasicUnitPriceCode = "B2", BasicUnitPriceSequence = 1, Unit = "m3", UnitPrice = 300m, UpdateDate = new DateTime(2024, 4, 1) },
                }, CancellationToken.None).Wait();
                // Node 1 is a category at the root (parent 0); nodes 2 and 3 place B1 and B2 under
                // it.
                new BasicUnitPriceHierarchyDao(c, t).Insert(new[]
                {
                    new BasicUnitPriceHierarchyDBEntity { Node = 1, ParentNode = 0, ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.Category, CategoryName = "Materials" },
                    new BasicUnitPriceHierarchyDBEntity { Node = 2, ParentNode = 1, ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.BasicUnitPrice, BasicUnitPriceCode = "B1", DisplayOrder = 1 },
                    new BasicUnitPriceHierarchyDBEntity { Node = 3, ParentNode = 1, ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.BasicUnitPrice, BasicUnitPriceCode = "B2", DisplayOrder = 2 },
                }, CancellationToken.None).Wait();
                new BasicUnitPriceRoundSettingDao(c, t).Insert(new[] { new BasicUnitPriceRoundSettingDBEntity { BasicUnitPriceCode = "B1", RoundLength = 2, RoundMethod = 1 } }, CancellationToken.None).Wait();
                new SundryExpenseRateDao(c, t).Insert(new[] { new SundryExpenseRateDBEntity { BasicUnitPriceCode = "B1", BasicUnitPriceSequence = 1, Rate = 0.05m } }, CancellationToken.None).Wait();
                new BasicUnitPriceToCorrectionDao(c, t).Insert(new[] { new BasicUnitPriceToCorrectionDBEntity { BasicUnitPriceCode = "B1", CorrectionCode = "C1", DefaultSetting = 1 } }, CancellationToken.None).Wait();
            });
        }

        [SQLiteFact]
        public void DownloadedBasicUnitPricesAreReadWithTheirDetailRoundingAndLinks()
        {
            TestFiles.Reset();
            CreateBasicUnitPriceFile();

            using (var library = new BasicUnitPriceCommonDBLibrary("2024", "04", 1, "01"))
            {
                // The result combines B1 with its sequence 1 detail, its sundry rate and its
                // rounding: 1234.5 per t, rate 0.05 and round length 2, not the 1.5 per kg of
                // sequence 2.
                var price = library.SelectBasicUnitPrice("B1");
                Assert.Equal(1234.5m, price.UnitPrice);
                Assert.Equal("t", price.Unit);
                Assert.Equal(0.05m, price.Rate);
                Assert.Equal(2, price.RoundLength);
                // UpdateDate comes back as a string and is parsed for the comparison.
                Assert.Equal(new DateTime(2024, 4, 1), DateTime.Parse(price.UpdateDate));
                // B2 has no rounding row, so RoundLength is null; a code that does not exist
                // returns null instead of a price.
                Assert.Null(library.SelectBasicUnitPrice("B2").RoundLength);
                Assert.Null(library.SelectBasicUnitPrice("unknown"));
                // Sorted before comparing, so the order the library returns does not matter.
                Assert.Equal(new[] { "B1", "B2" }, library.SelectAllBasicUnitPrices().Select(x => x.BasicUnitPriceCode).OrderBy(x => x));
                Assert.Equal("C1", Assert.Single(library.SelectCorrections("B1")).CorrectionCode);
                // No unit conversions were inserted.
                Assert.Empty(library.SelectUnitConversions("B1"));
                Assert.Equal(3, library.SelectAllHierarchies().Count());
            }

            using (var library = new BasicUnitPriceDetailDBLibrary("2024", "04", 1, "01"))
            {
                // The detail library returns both of B1's sequences.
                Assert.Equal(new short[] { 1, 2 }, library.Select("B1").Select(x => x.BasicUnitPriceSequence).OrderBy(x => x));
            }
        }

        [SQLiteFact]
        public void WordSearchIgnoresCaseAndWidth()
        {
            TestFiles.Reset();
            CreateBasicUnitPriceFile();

            // BasicUnitPriceListDao takes an open connection, so the file is opened directly
            // through its DBFile path.
            using (var connection = new Configurations.SQLiteConnectionFactory().Create(new BasicUnitPriceDBFile("2024", "04", 1, "01").DatabaseFilePath))
            {
                connection.Open();
                var dao = new BasicUnitPriceListDao(connection);
                // A full-width, upper-case word finds "Abc Cement", so case and width are ignored.
                // The partial word "Abc" returns no rows, and a null word returns both prices.
                Assert.Equal("B1", Assert.Single(dao.Select(0, "ＡＢＣ　ＣＥＭＥＮＴ")).BasicUnitPriceCode);
                Assert.Empty(dao.Select(0, "Abc"));
                Assert.Equal(2, dao.Select(0, null).Count());
            }
        }
    }
}
