/*
 * Writes the machine operation, construction package and yardstick masters for one set of path
 * arguments, then reads them back through the common and extension libraries. Each master is
 * filled in one transaction by the DAOs' asynchronous Insert, waited on inside the fill delegate
 * so the rows exist before the commit. The checks cover reading a master with its conditions and
 * corrections, and picking a constitution from chosen condition items. They also cover reading a
 * price stored as text as a decimal, and loading yardstick constitutions.
 */
using System;
using System.Collections.Generic;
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
    public class PriceTableTests
    {
        [SQLiteFact]
        public void PriceTableMastersAreReadWithConditionsConstitutionsPathsAndStandardAreaPrices()
        {
            TestFiles.Reset();
            // One uncancelled token is shared by every Insert below.
            var ct = CancellationToken.None;
            TestFiles.CreateMaster(DBFilePath.GetMachineOperation("2024", "04", 1, "O", "S"), (c, t) =>
            {
                new MachineOperationDao(c, t).Insert(new[] { new MachineOperationDBEntity { MachineOperationCode = "M1", MachineOperationName = "Excavation", UpdateDate = new DateTime(2024, 4, 1), StatementYearMonth = new DateTime(2024, 4, 1) } }, ct).Wait();
                // Condition C1 sits at node 1 under root 0. The selection value below repeats
                // code, condition and node, and the test expects SelectConditions to return it for
                // M1.
                new MachineOperationConditionDao(c, t).Insert(new[] { new MachineOperationConditionDBEntity { MachineOperationCode = "M1", ConditionCode = "C1", Node = 1, ParentNode = 0, ConditionTitle = "Soil" } }, ct).Wait();
                new MachineOperationConditionSelectionValueDao(c, t).Insert(new[] { new MachineOperationConditionSelectionValueDBEntity { MachineOperationCode = "M1", ConditionCode = "C1", Node = 1, SelectionValue = "Sand" } }, ct).Wait();
                new MachineOperationToCorrectionDao(c, t).Insert(new[] { new MachineOperationToCorrectionDBEntity { MachineOperationCode = "M1", CorrectionCode = "K1", DefaultSetting = "1" } }, ct).Wait();
            });
            TestFiles.CreateMaster(DBFilePath.GetConstructionPackage("2024", "04", 1, "O", "S"), (c, t) =>
            {
                // The statement month is a month before the update date, so the assertion below
                // shows which of the two fields the library returns.
                new ConstructionPackageDao(c, t).Insert(new[] { new ConstructionPackageDBEntity { ConstructionPackageCode = "P1", ConstructionPackageName = "Paving", UpdateDate = new DateTime(2024, 4, 1), StatementYearMonth = new DateTime(2024, 3, 1) } }, ct).Wait();
                // The two constitutions differ only in the item chosen for C1, so a choice of
                // items singles out one constitution sequence.
                new ConstructionPackageConditionPathDao(c, t).Insert(new[]
                {
                    new ConstructionPackageConditionPathDBEntity { ConstructionPackageCode = "P1", ConstitutionSequence = 1, ConditionSequence = 1, ConditionCode = "C1", ConditionItemCode = "I1" },
                    new ConstructionPackageConditionPathDBEntity { ConstructionPackageCode = "P1", ConstitutionSequence = 2, ConditionSequence = 1, ConditionCode = "C1", ConditionItemCode = "I2" },
                }, ct).Wait();
                new ConstructionPackageStandardAreaBasicUnitPriceDao(c, t).Insert(new[] { new ConstructionPackageStandardAreaBasicUnitPriceDBEntity { StandardAreaBasicUnitPriceCode = "B1", StandardAreaBasicUnitPrice = "1500" } }, ct).Wait();
            });
            TestFiles.CreateMaster(DBFilePath.GetYardstick("2024", "04", 1, "O", "S"), (c, t) =>
            {
                new YardstickDao(c, t).Insert(new[] { new YardstickDBEntity { YardstickCode = "Y1", YardstickName = "Form work", UpdateDate = new DateTime(2024, 4, 1), StatementYearMonth = new DateTime(2024, 4, 1) } }, ct).Wait();
                new YardstickUnitPriceTableConstitutionDao(c, t).Insert(new[] { new YardstickUnitPriceTableConstitutionDBEntity { YardstickCode = "Y1", ConstitutionSequence = 1, ConstitutionName = "Carpenter" } }, ct).Wait();
                new YardstickUnitPriceTableConstitutionQuantityDao(c, t).Insert(new[] { new YardstickUnitPriceTableConstitutionQuantityDBEntity { YardstickCode = "Y1", ConstitutionSequence = 1, Formula = "0.5" } }, ct).Wait();
            });

            using (var library = new MachineOperationCommonDBLibrary("2024", "04", 1, "O", "S"))
            {
                // Three lookups run on one open library, each by the operation code M1.
                Assert.Equal("Excavation", library.SelectMachineOperation("M1").MachineOperationName);
                Assert.Equal("Sand", Assert.Single(library.SelectConditions("M1")).SelectionValue);
                Assert.Equal("K1", Assert.Single(library.SelectCorrections("M1")).CorrectionCode);
            }

            using (var library = new ConstructionPackageCommonDBLibrary("2024", "04", 1, "O", "S"))
            {
                Assert.Equal(new DateTime(2024, 3, 1), library.SelectConstructionPackege("P1").StatementYearMonth);
            }

            using (var library = new ConstructionPackageConditionPathDBLibrary("2024", "04", 1, "O", "S"))
            {
                // Choosing I2 for C1 matches constitution 2. I9, an item no path holds, yields 0
                // rather than an exception.
                Assert.Equal(2, library.SelectPath("P1", new Dictionary<string, string> { { "C1", "I2" } }));
                Assert.Equal(0, library.SelectPath("P1", new Dictionary<string, string> { { "C1", "I9" } }));
            }

            using (var library = new ConstructionPackageTokyoAreaBasicUnitPriceDBLibrary("2024", "04", 1, "O", "S"))
            {
                // The price stored as the text 1500 comes back as the decimal 1500.
                Assert.Equal(1500m, library.Select("B1").TokyoAreaBasicUnitPrice);
            }

            // This library is opened from a YardstickDBFile rather than from the path arguments.
            using (var library = new YardstickUnitPriceTableConstitutionExtensionDBLibrary(new YardstickDBFile("2024", "04", 1, "O", "S")))
            {
                // Constitutions are looked up by yardstick code, and exactly one row is expected.
                var constitution = Assert.Single(library.SelectConstitutions("Y1"));
                Assert.Equal("Carpenter", constitution.ConstitutionName);
            }

            using (var library = new YardstickCommonDBLibrary("2024", "04", 1, "O", "S"))
            {
                Assert.Equal("Form work", library.SelectYardstick("Y1").YardstickName);
            }
        }
    }
}
