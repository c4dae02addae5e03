using System.IO;
using Microsoft.Practices.Unity;
using NLog;
using Privizo.Files;
using Privizo.Pages.Start.ViewModel;
using Privizo.SQLite.Configurations;
using Xunit;

namespace Privizo.Tests
{
    public class UserDatabaseTests
    {
        static string User(string name) => Path.Combine(SQLiteConfiguration.InitialUserDirectory, name);

        /// <summary>
        /// As the Bootstrapper registers the logger, so the [Dependency] property is filled.
        /// </summary>
        static UserDatabaseMigration Resolve()
        {
            var container = new UnityContainer();
            container.RegisterType<ILogger>(new InjectionFactory(x => LogManager.GetLogger("logfile")));
            return container.Resolve<UserDatabaseMigration>();
        }

        [SQLiteFact]
        public void OldLayoutUserFilesAreUpgradedOnceAndTheOriginalPriceTableFileIsCreated()
        {
            TestFolder.Reset();
            TestFolder.Execute(User("OriginalBasicUnitPrice.sqlite3"), @"
                CREATE TABLE M_OriginalBasicUnitPrices(BasicUnitPriceCode TEXT PRIMARY KEY, BasicUnitPriceDisplayCode TEXT, BasicUnitPriceName TEXT, BasicUnitPriceStandardName TEXT, Unit TEXT, UnitPrice INTERGER, BasicUnitPriceAggregateCategoryCode TEXT, UpdateDate TEXT, Remarks TEXT, DisplayOrder INTERGER);
                INSERT INTO M_OriginalBasicUnitPrices VALUES('B1', 'D1', '砕石', NULL, 'm3', 1250.5, 'OC1', '2020/04/01', NULL, 1);
                CREATE TABLE M_OriginalBasicUnitPriceOriginalCategories(BasicUnitPriceOriginalCategoryCode TEXT, BasicUnitPriceOriginalCategoryName TEXT, BasicUnitPriceType INTERGER, DisplayOrder INTERGER);
                INSERT INTO M_OriginalBasicUnitPriceOriginalCategories VALUES('OC1', '独自材料', 1, 1);
                CREATE TABLE C_BasicUnitPricesToCorrections(BasicUnitPriceCode TEXT, CorrectionCode TEXT, DefaultSetting INTERGER, DefaultSettingValue TEXT, DefaultInvalidSetting INTERGER);
                INSERT INTO C_BasicUnitPricesToCorrections VALUES('B1', 'C01', 1, '1.1', NULL);
                CREATE TABLE C_BasicUnitPricesToExpenseKindAggregates(BasicUnitPriceCode TEXT, ExpenseKindAggregateCode TEXT, DefaultSetting INTERGER);
                CREATE TABLE M_OriginalBasicUnitPriceHierarchies(Node INTERGER, ParentNode INTERGER, ElementType INTERGER, CategoryCode TEXT, CategoryName TEXT, BasicUnitPriceCode TEXT, DisplayOrder INTERGER);");
            TestFolder.Execute(User("OriginalMaterial.sqlite3"), @"
                CREATE TABLE M_OriginalMaterials(PriceTableCode TEXT, ConditionCode TEXT, ConditionItemCode TEXT, BasicUnitPriceCode TEXT, BasicUnitPriceDisplayCode TEXT, BasicUnitPriceDisplaySubCode TEXT, BasicUnitPriceName TEXT, BasicUnitPriceStandardName TEXT, Unit TEXT, UnitPrice TEXT, BasicUnitPriceAggregateCategoryCode TEXT, UpdateDate TEXT, Remarks TEXT, DisplayOrder INTEGER);
                INSERT INTO M_OriginalMaterials VALUES('P1', 'C1', 'I1', 'M1', NULL, NULL, '生コン', NULL, 'm3', '15000', 'A01', '2020/04/01', NULL, 1);
                INSERT INTO M_OriginalMaterials VALUES('P1', 'C1', 'I1', 'M2', NULL, NULL, '砕石', NULL, 'm3', '1250.5', 'OC1', '2020/04/01', NULL, 2);
                INSERT INTO M_OriginalMaterials VALUES('P1', 'C1', 'I1', 'M3', NULL, NULL, '鉄筋', NULL, 't', '90000', 'ZZZ', '2020/04/01', NULL, NULL);");
            TestFolder.Execute(Path.Combine(SQLiteConfiguration.InitialDirectory, "BasicUnitPriceAggregate.sqlite3"), @"
                CREATE TABLE M_BasicUnitPriceAggregates(BasicUnitPriceAggregateCategoryCode TEXT, BasicUnitPriceType INTEGER);
                INSERT INTO M_BasicUnitPriceAggregates VALUES('A01', 3);");

            Resolve().Execute();
            Resolve().Execute();

            var basicUnitPrices = User("OriginalBasicUnitPrice.sqlite3");
            Assert.Equal("REAL", TestFolder.Scalar(basicUnitPrices, "SELECT type FROM pragma_table_info('M_OriginalBasicUnitPrices') WHERE name = 'UnitPrice'"));
            Assert.Equal(1250.5, TestFolder.Scalar(basicUnitPrices, "SELECT UnitPrice FROM M_OriginalBasicUnitPrices WHERE IsNotSiteClosingCorrectionTarget = 0 AND Remarks = ''"));
            Assert.Equal(16L, TestFolder.Scalar(basicUnitPrices, "SELECT BasicUnitPriceType FROM M_OriginalBasicUnitPriceOriginalCategories"));
            Assert.Equal(1L, TestFolder.Scalar(basicUnitPrices, "SELECT CharacteristicCorrectionFlg FROM C_BasicUnitPricesToCorrections WHERE DefaultInvalidSetting = 0"));

            var materials = User("OriginalMaterial.sqlite3");
            Assert.Equal("3,16,17", TestFolder.Scalar(materials, "SELECT group_concat(BasicUnitPriceType) FROM (SELECT BasicUnitPriceType FROM M_OriginalMaterials ORDER BY BasicUnitPriceCode)"));
            Assert.Equal(0L, TestFolder.Scalar(materials, "SELECT DisplayOrder FROM M_OriginalMaterials WHERE BasicUnitPriceCode = 'M3'"));

            Assert.Equal(1L, TestFolder.Scalar(User("OriginalPriceTable.sqlite3"), "SELECT COUNT(*) FROM sqlite_master WHERE name = 'M_OriginalPriceTables'"));
        }

        [SQLiteFact]
        public void AMissingUserFileStopsTheStartWithAnInitializeException()
        {
            TestFolder.Reset();

            var exception = Assert.Throws<InitializeException>(() => Resolve().Execute());
            Assert.Contains("21", exception.Message);
        }
    }
}
