/*
 * Checks that the basic unit price and price table accessors of an estimate read nothing from a
 * unit price kind whose database files are missing, even after an earlier estimate read another
 * kind. Masters lays out the test folder with only the named databases, each copied empty from its
 * template, so each test controls exactly which databases exist.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.SqliteTemplates;
using Privizo.Tests;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace Privizo.Core.Tests
{
    [Collection("CoreContext")]
    public class UnitPriceDataStoreTests
    {
        /// <summary>
        /// A test folder holding only these master databases, empty, copied from their templates.
        /// </summary>
        private static void Masters(params string[] paths)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Pooled connections could hold the files open and block the delete.
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists("SQLiteTestData"))
            {
                Directory.Delete("SQLiteTestData", true);
            }
            foreach (var path in paths)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The loader gives the template stream for this file's path, which is written out
                // as the new database.
                using (var file = File.Create(path)) { new SqliteTemplateLoader().Load(path).CopyTo(file); }
            }
        }

        [SQLiteFact]
        public void AKindWithoutItsDatabaseGivesNoUnitPricesOfTheKindReadBefore()
        {
            // The first estimate's kind has its catalogue, empty, and one registered price.
            Masters(new BasicUnitPriceCategoryDBFile("2024", "04", 1).DatabaseFilePath, new BasicUnitPriceDBFile("2024", "04", 1, "01").DatabaseFilePath);
            var before = ConstructionFixture.NewConstruction();
            // Lets Create read the databases laid out above.
            before.ExistsUnitPriceKindDB.Value = true;
            var registered = new BasicUnitPriceStackEntity(BasicUnitPriceType.Material, StackType.RegistrationBasicUnitPrice);
            registered.Name.Value = "砕石";
            before.RegistrationBasicUnitPrices.Add((registered, new List<StackIdElement>()));
            before.BasicUnitPriceAccessor.Create();
            // The registered price appears even though the catalogue is empty.
            Assert.Contains(before.BasicUnitPriceAccessor.BasicUnitPrices, x => x.Name == "砕石");

            // Another estimate, on a kind whose database is not here.
            var other = ConstructionFixture.NewConstruction();
            // The databases above are named with "01", so with "02" this estimate has none.
            other.UnitPriceDistrictCode.Value = "02";

            // Read without calling Create on the new estimate.
            Assert.Empty(other.BasicUnitPriceAccessor.BasicUnitPrices);
        }

        [Fact]
        public void AKindWithoutItsDatabaseGivesEmptyPriceTablesAfterAReset()
        {
            var construction = ConstructionFixture.NewConstruction();
            // Reset, then Create, with no database files prepared.
            construction.PriceTableAccessor.Reset();
            construction.PriceTableAccessor.Create();

            Assert.Empty(construction.PriceTableAccessor.OriginalYardstickGroups);
        }

        [SQLiteFact]
        public void AKindWithoutItsDatabaseGivesNoPriceTablesOfTheKindReadBefore()
        {
            // The first estimate's kind has its standard-category catalogues, empty.
            Masters(new PriceTableStandardCategoryDBFile("2024", "04", 1, "01").DatabaseFilePath, new YardstickStandardCategoryDBFile("2024", "04", 1, "01").DatabaseFilePath, new MachineOperationStandardCategoryDBFile("2024", "04", 1, "01").DatabaseFilePath, new ConstructionPackageStandardCategoryDBFile("2024", "04", 1, "01").DatabaseFilePath);
            var before = ConstructionFixture.NewConstruction();
            before.ExistsUnitPriceKindDB.Value = true;
            before.PriceTableAccessor.Create();
            // Create yields exactly one group here.
            Assert.Single(before.PriceTableAccessor.OriginalYardstickGroups);

            // Another estimate, on a kind whose database is not here, without a reset between.
            var other = ConstructionFixture.NewConstruction();
            other.UnitPriceDistrictCode.Value = "02";

            // Must be empty even though the first estimate filled its accessor and no Reset ran in
            // between.
            Assert.Empty(other.PriceTableAccessor.OriginalYardstickGroups);
        }
    }
}
