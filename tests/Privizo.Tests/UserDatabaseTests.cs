/*
 * Tests of the start-up migration that upgrades the user's SQLite files and of the managers that
 * create and fill those files. Each test first empties and recreates the folders through
 * TestFolder.Reset, then writes files in an older layout with plain SQL. It runs the migration,
 * which is resolved through a Unity container, and reads the results back with direct queries. The
 * folders on disk are the only state the tests share, and the assembly runs its tests one at a
 * time, so each test depends on Reset running before anything else.
 */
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
        /// <summary>
        /// Path of a file in the user directory; every old-layout file seeded below goes here
        /// except the aggregate master, which goes to the initial directory.
        /// </summary>
        static string User(string name) => Path.Combine(SQLiteConfiguration.InitialUserDirectory, name);

        /// <summary>
        /// As the Bootstrapper registers the logger, so the [Dependency] property is filled.
        /// </summary>
        static UserDatabaseMigration Resolve()
        {
            // A new container on each call gives each Execute its own migration instance, so the
            // two runs in the upgrade test share no migration object.
            var container = new UnityContainer();
            container.RegisterType<ILogger>(new InjectionFactory(x => LogManager.GetLogger("logfile")));
            return container.Resolve<UserDatabaseMigration>();
        }

        /// <summary>
        /// The original price tables in the old layout: a price table whose constitutions were
        /// a package (type 50, no code yet) and a named reference (type 60), and a package rate
        /// item with a standard-area price.
        /// </summary>
        const string OldPriceTables = @"
            CREATE TABLE M_OriginalConstructionPackageContitutionRateItems(PriceTableCode TEXT, ConstitutionItemKey TEXT, ReferenceType TEXT, ConstitutionDisplayCode TEXT, MachineLaborMaterialConstitutionRate TEXT, EstimateAreaReferenceCodeFormula TEXT, EstimateAreaUnitPriceFormula TEXT, EstimateAreaUnitPriceRoundFormula TEXT, RepresentativeMachineLaborMaterialStandardName TEXT, AdjustmentNumerator TEXT, AdjustmentDenominator TEXT, StandardAreaReferenceCodeFormula TEXT);
            INSERT INTO M_OriginalConstructionPackageContitutionRateItems VALUES('P1', 'K1', '60', 'A1', '0.5', '', '', '', '', '1', '1', 'S1');
            CREATE TABLE M_OriginalConstructionPackageContitutionRateTables(PriceTableCode TEXT, StandardUnitPrice TEXT, AdjustmentNumerator TEXT, AdjustmentDenominator TEXT, Remarks TEXT, DisplayOrder INTEGER);
            CREATE TABLE M_OriginalConstructionPackageFormulaAddresses(PriceTableCode TEXT, ConstructionPackageYear TEXT, ConstructionPackageMonth TEXT, ConstructionPackageRevision INTEGER, ConstructionPackageOrdererCategoryCode TEXT, ConstructionPackageStandardCategoryCode TEXT);
            INSERT INTO M_OriginalConstructionPackageFormulaAddresses VALUES('P1', '2020', '04', 1, 'O1', 'S1');
            CREATE TABLE M_OriginalConstructionPackageStandardAreaBasicUnitPrices(StandardBasicUnitPrice TEXT, StandardBasicUnitPriceCode TEXT);
            INSERT INTO M_OriginalConstructionPackageStandardAreaBasicUnitPrices VALUES('3500', 'S1');
            CREATE TABLE M_OriginalPriceTableHierarchies(StandardCategoryCode TEXT, Node INTEGER, ParentNode INTEGER, ElementType INTEGER, CategoryCode TEXT, CategoryName TEXT, PriceTableCode TEXT, DisplayOrder INTEGER);
            CREATE TABLE M_OriginalPriceTables(PriceTableCode TEXT, PriceTableDisplayCode TEXT, PriceTableName TEXT, PriceTableStandardName TEXT, PriceTableType INTEGER, ElementType INTEGER, Unit TEXT, UnitPriceRoundFormula TEXT, PriceRoundFormula TEXT, QuantitySurveyFormula TEXT, UpdateDate TEXT, Remarks TEXT, DisplayOrder INTEGER);
            CREATE TABLE M_OriginalPriceTableUnitPriceTableConstitutionAggregates(PriceTableCode TEXT, ConstitutionAggregateSequence INTEGER, ConstitutionSequence INTEGER);
            CREATE TABLE M_OriginalPriceTableUnitPriceTables(PriceTableCode TEXT);
            CREATE TABLE M_OriginalUnitPriceTableConstitutionPrices(PriceTableCode TEXT, ConstitutionSequence INTEGER, Formula TEXT, InputType TEXT, RoundFormula TEXT);
            CREATE TABLE M_OriginalUnitPriceTableConstitutionQuantities(PriceTableCode TEXT, ConstitutionSequence INTEGER, InputType TEXT, Formula TEXT, RoundFormula TEXT);
            CREATE TABLE M_OriginalUnitPriceTableConstitutionRates(PriceTableCode TEXT, ConstitutionSequence INTEGER, Formula TEXT, InputType TEXT, RoundFormula TEXT);
            CREATE TABLE M_OriginalUnitPriceTableConstitutions(PriceTableCode TEXT, ConstitutionSequence INTEGER, ConstitutionDisplayCode TEXT, ConstitutionName TEXT, ConstitutionStandardName TEXT, Unit TEXT, Quantity TEXT, Summary TEXT, ReferenceType TEXT, ReferenceCodeFormula TEXT);
            INSERT INTO M_OriginalUnitPriceTableConstitutions VALUES('P1', 3, '', '舗装工', '', 'm2', '1', '', '50', '');
            INSERT INTO M_OriginalUnitPriceTableConstitutions VALUES('P1', 7, 'B2', '砕石', '', 'm3', '2', '', '60', 'B2');
            CREATE TABLE M_OriginalUnitPriceTableConstitutionUnitPrices(PriceTableCode TEXT, ConstitutionSequence INTEGER, Formula TEXT, InputType TEXT, RoundFormula TEXT);
            CREATE TABLE M_OriginalUnitPriceTableConstitutionYears(PriceTableCode TEXT, ConstitutionSequence INTEGER, Year TEXT, Month TEXT, Revision INTEGER, BasicUnitPriceCategoryCode TEXT, OrderCategoryCode TEXT, StandardCategoryCode TEXT);
            CREATE TABLE M_OriginalUnitPriceTableSpecialConstitutions(PriceTableCode TEXT, ConstitutionSequence INTEGER, BasicUnitPriceType TEXT, BasicUnitPriceAggregateCategoryCode TEXT);";

        /// <summary>
        /// The assertions come only after the second run, so they show that running the migration
        /// again leaves the first run's upgraded data unchanged.
        /// </summary>
        [SQLiteFact]
        public void OldLayoutUserFilesAreUpgradedOnce()
        {
            TestFolder.Reset();
            // UnitPrice is declared with a type name containing INT, which gives it integer
            // affinity in SQLite, so 1250.5 is kept as a real value. Remarks and
            // DefaultInvalidSetting are NULL here, and the assertions below expect those NULLs to
            // come out as '' and 0.
            TestFolder.Execute(User("OriginalBasicUnitPrice.sqlite3"), @"
                CREATE TABLE M_OriginalBasicUnitPrices(BasicUnitPriceCode TEXT PRIMARY KEY, BasicUnitPriceDisplayCode TEXT, BasicUnitPriceName TEXT, BasicUnitPriceStandardName TEXT, Unit TEXT, UnitPrice INTERGER, BasicUnitPriceAggregateCategoryCode TEXT, UpdateDate TEXT, Remarks TEXT, DisplayOrder INTERGER);
                INSERT INTO M_OriginalBasicUnitPrices VALUES('B1', 'D1', '砕石', NULL, 'm3', 1250.5, 'OC1', '2020/04/01', NULL, 1);
                CREATE TABLE M_OriginalBasicUnitPriceOriginalCategories(BasicUnitPriceOriginalCategoryCode TEXT, BasicUnitPriceOriginalCategoryName TEXT, BasicUnitPriceType INTERGER, DisplayOrder INTERGER);
                INSERT INTO M_OriginalBasicUnitPriceOriginalCategories VALUES('OC1', '独自材料', 1, 1);
                CREATE TABLE C_BasicUnitPricesToCorrections(BasicUnitPriceCode TEXT, CorrectionCode TEXT, DefaultSetting INTERGER, DefaultSettingValue TEXT, DefaultInvalidSetting INTERGER);
                INSERT INTO C_BasicUnitPricesToCorrections VALUES('B1', 'C01', 1, '1.1', NULL);
                CREATE TABLE C_BasicUnitPricesToExpenseKindAggregates(BasicUnitPriceCode TEXT, ExpenseKindAggregateCode TEXT, DefaultSetting INTERGER);
                CREATE TABLE M_OriginalBasicUnitPriceHierarchies(Node INTERGER, ParentNode INTERGER, ElementType INTERGER, CategoryCode TEXT, CategoryName TEXT, BasicUnitPriceCode TEXT, DisplayOrder INTERGER);");
            // The aggregate codes cover three cases. A01 is in the aggregate master, OC1 is the
            // user's own category from the file above, and ZZZ is in neither. M3 also has a NULL
            // DisplayOrder.
            TestFolder.Execute(User("OriginalMaterial.sqlite3"), @"
                CREATE TABLE M_OriginalMaterials(PriceTableCode TEXT, ConditionCode TEXT, ConditionItemCode TEXT, BasicUnitPriceCode TEXT, BasicUnitPriceDisplayCode TEXT, BasicUnitPriceDisplaySubCode TEXT, BasicUnitPriceName TEXT, BasicUnitPriceStandardName TEXT, Unit TEXT, UnitPrice TEXT, BasicUnitPriceAggregateCategoryCode TEXT, UpdateDate TEXT, Remarks TEXT, DisplayOrder INTEGER);
                INSERT INTO M_OriginalMaterials VALUES('P1', 'C1', 'I1', 'M1', NULL, NULL, '生コン', NULL, 'm3', '15000', 'A01', '2020/04/01', NULL, 1);
                INSERT INTO M_OriginalMaterials VALUES('P1', 'C1', 'I1', 'M2', NULL, NULL, '砕石', NULL, 'm3', '1250.5', 'OC1', '2020/04/01', NULL, 2);
                INSERT INTO M_OriginalMaterials VALUES('P1', 'C1', 'I1', 'M3', NULL, NULL, '鉄筋', NULL, 't', '90000', 'ZZZ', '2020/04/01', NULL, NULL);");
            // This aggregate master lives in the initial directory, not the user directory, and
            // maps A01 to type 3.
            TestFolder.Execute(Path.Combine(SQLiteConfiguration.InitialDirectory, "BasicUnitPriceAggregate.sqlite3"), @"
                CREATE TABLE M_BasicUnitPriceAggregates(BasicUnitPriceAggregateCategoryCode TEXT, BasicUnitPriceType INTEGER);
                INSERT INTO M_BasicUnitPriceAggregates VALUES('A01', 3);");

            TestFolder.Execute(User("OriginalPriceTable.sqlite3"), OldPriceTables);

            Resolve().Execute();
            Resolve().Execute();

            var basicUnitPrices = User("OriginalBasicUnitPrice.sqlite3");
            Assert.Equal("REAL", TestFolder.Scalar(basicUnitPrices, "SELECT type FROM pragma_table_info('M_OriginalBasicUnitPrices') WHERE name = 'UnitPrice'"));
            // The row matches only if the upgrade added IsNotSiteClosingCorrectionTarget with 0
            // for the existing row and turned its NULL Remarks into ''. Getting 1250.5 back shows
            // the fraction survived the change of column type.
            Assert.Equal(1250.5, TestFolder.Scalar(basicUnitPrices, "SELECT UnitPrice FROM M_OriginalBasicUnitPrices WHERE IsNotSiteClosingCorrectionTarget = 0 AND Remarks = ''"));
            // The category seeded with type 1 is expected as 16 after the upgrade.
            Assert.Equal(16L, TestFolder.Scalar(basicUnitPrices, "SELECT BasicUnitPriceType FROM M_OriginalBasicUnitPriceOriginalCategories"));
            // The correction's NULL DefaultInvalidSetting has to have become 0 for the WHERE to
            // match, and the added CharacteristicCorrectionFlg is expected to be 1.
            Assert.Equal(1L, TestFolder.Scalar(basicUnitPrices, "SELECT CharacteristicCorrectionFlg FROM C_BasicUnitPricesToCorrections WHERE DefaultInvalidSetting = 0"));

            var materials = User("OriginalMaterial.sqlite3");
            // In code order: M1 gets 3 from the aggregate master through A01, and M2 gets 16, the
            // upgraded type of its own category OC1. M3, whose code ZZZ is found in neither place,
            // gets 17.
            Assert.Equal("3,16,17", TestFolder.Scalar(materials, "SELECT group_concat(BasicUnitPriceType) FROM (SELECT BasicUnitPriceType FROM M_OriginalMaterials ORDER BY BasicUnitPriceCode)"));
            // The NULL DisplayOrder seeded for M3 is expected as 0.
            Assert.Equal(0L, TestFolder.Scalar(materials, "SELECT DisplayOrder FROM M_OriginalMaterials WHERE BasicUnitPriceCode = 'M3'"));

            var priceTables = User("OriginalPriceTable.sqlite3");
            // No table ending in _TMP may remain. The standard-area price table must be gone once
            // its price has moved into the rate items.
            Assert.Equal(0L, TestFolder.Scalar(priceTables, "SELECT COUNT(*) FROM sqlite_master WHERE name LIKE '%_TMP' OR name = 'M_OriginalConstructionPackageStandardAreaBasicUnitPrices'"));
            // The rate item's old display code A1 moves to ConstitutionNotationCode and leaves the
            // display code empty. Its standard-area reference S1 resolves to 3500 from the dropped
            // table, giving "|A1|3500".
            Assert.Equal("|A1|3500", TestFolder.Scalar(priceTables, "SELECT ConstitutionDisplayCode || '|' || ConstitutionNotationCode || '|' || StandardAreaUnitPriceFormula FROM M_OriginalConstructionPackageContitutionRateItems"));
            // Sequences 3 and 7 get DisplayOrder 1 and 2. Sequence 3 had no display code, and
            // sequence 7's B2 moves to the notation code, so the rows read "1||" and "2||B2" and
            // are joined by '|'.
            Assert.Equal("1|||2||B2", TestFolder.Scalar(priceTables, "SELECT group_concat(DisplayOrder || '|' || ConstitutionDisplayCode || '|' || ConstitutionNotationCode, '|') FROM (SELECT * FROM M_OriginalUnitPriceTableConstitutions ORDER BY ConstitutionSequence)"));
            // The type-50 constitution was seeded with an empty ReferenceCodeFormula, and the
            // upgrade must give it one.
            Assert.NotEqual("", TestFolder.Scalar(priceTables, "SELECT ReferenceCodeFormula FROM M_OriginalUnitPriceTableConstitutions WHERE ConstitutionSequence = 3"));
            // The year and standard category of the old formula address must reappear in
            // M_OriginalConstructionPackageFormulas.
            Assert.NotEqual(0L, TestFolder.Scalar(priceTables, "SELECT COUNT(*) FROM M_OriginalConstructionPackageFormulas WHERE ConstructionPackageYear = '2020' AND ConstructionPackageStandardCategoryCode = 'S1'"));
        }

        /// <summary>
        /// An old price-table file whose constitutions repeat a sequence cannot be upgraded: the
        /// start stops and the file keeps its old layout, so the upgrade runs again next time.
        /// </summary>
        [SQLiteFact]
        public void AFailedPriceTableUpgradeLeavesTheOldLayout()
        {
            TestFolder.Reset();
            var priceTables = User("OriginalPriceTable.sqlite3");
            // The appended row reuses P1's sequence 7, which the B2 row already holds.
            TestFolder.Execute(priceTables, OldPriceTables + "INSERT INTO M_OriginalUnitPriceTableConstitutions VALUES('P1', 7, 'B3', '砂', '', 'm3', '1', '', '60', 'B3');");

            Assert.Throws<InitializeException>(() => Resolve().Execute());

            // The standard-area table still being present shows that the old layout was kept.
            Assert.Equal(1L, TestFolder.Scalar(priceTables, "SELECT COUNT(*) FROM sqlite_master WHERE name = 'M_OriginalConstructionPackageStandardAreaBasicUnitPrices'"));
        }

        /// <summary>
        /// As the initialize screen creates them on a fresh folder; without the downloaded
        /// aggregate master, the own prices get the one placeholder category.
        /// </summary>
        [SQLiteFact]
        public void TheUserFilesAreCreatedOnAFreshFolderOnce()
        {
            TestFolder.Reset();

            // On the emptied folder the first call creates each file and returns true. The
            // repeated calls return false because the files then exist.
            Assert.True(Model.OriginalBasicUnitPrice.OriginalBasicUnitPriceDBManager.CreateNewDBFile());
            Assert.True(Model.RecentUsedReport.RecentUsedReportDBManager.CreateNewDBFile());
            Assert.False(Model.OriginalBasicUnitPrice.OriginalBasicUnitPriceDBManager.CreateNewDBFile());
            Assert.False(Model.RecentUsedReport.RecentUsedReportDBManager.CreateNewDBFile());

            // Without the aggregate master in the folder, the hierarchy holds exactly one row, so
            // group_concat returns that single pair.
            Assert.Equal("KDSLAGGDUMMY|オリジナル", TestFolder.Scalar(User("OriginalBasicUnitPrice.sqlite3"), "SELECT group_concat(CategoryCode || '|' || CategoryName) FROM M_OriginalBasicUnitPriceHierarchies"));
            // The fresh file holds no own prices, and the next display order is expected to be 0.
            Assert.Equal(0, Model.OriginalBasicUnitPrice.OriginalBasicUnitPriceDBManager.GetNewDisplayOrder());
            Assert.True(File.Exists(User("RecentUsedReport.sqlite3")));
        }

        /// <summary>
        /// As the report page stores the recent reports: a delete before the file exists makes
        /// no file, so the registration after it makes the file with its table.
        /// </summary>
        [SQLiteFact]
        public void RecentReportsAreRegisteredAfterADeleteOnAFreshFolder()
        {
            TestFolder.Reset();

            // The record to delete was never stored and the file does not yet exist; an exception
            // here fails the test.
            Model.RecentUsedReport.RecentUsedReportDBManager.DeleteRecord("2020", "04", 0, "R1");
            Model.RecentUsedReport.RecentUsedReportDBManager.Regist(new[] { new SQLite.DBEntities.RecentUsedReportDBEntity { ReportYear = "2020", ReportMonth = "04", ReportRevision = 0, ReportCategoryCode = "R1", ReportCode = "T1" } });

            // group_concat over every row returns just T1, so exactly one record was stored.
            Assert.Equal("T1", TestFolder.Scalar(User("RecentUsedReport.sqlite3"), "SELECT group_concat(ReportCode) FROM M_RecentUsedReports"));
        }

        [SQLiteFact]
        public void AMissingUserFileStopsTheStartWithAnInitializeException()
        {
            TestFolder.Reset();

            // After Reset the user directory is empty, so none of the files the migration reads
            // exist.
            var exception = Assert.Throws<InitializeException>(() => Resolve().Execute());
            Assert.Contains("21", exception.Message);
        }
    }
}
