/*
 * Exercises the tool's remaining master-maintenance jobs against the MariaDB test database. Each
 * test first deletes, and sometimes inserts, the rows it relies on. It then drives either a model
 * class directly or a page view model, which Page creates and reaches by name. Workbooks come from
 * Book.Write, sometimes with cell overrides, and results are read back through Db queries. Several
 * tests build a second model over the same workbook after a load, to show that the second load is
 * questioned before it overwrites the first. The xUnit "MariaDB" collection runs these tests one
 * after another with the other classes that name the same collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Regions;
using Privizo.Elements;
using Privizo.MasterMaintenance.Excels.Tests;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Reactive.Bindings;
using Xunit;
using static Privizo.MasterMaintenance.Tests.LoadMasterTests;

namespace Privizo.MasterMaintenance.Tests
{
    /// <summary>The other jobs of the tool, through the pages' view models and models.</summary>
    [Collection("MariaDB")]
    public class PageTests
    {
        /// <summary>
        /// User code passed to every model that stamps its rows with an updating user.
        /// </summary>
        private const int User = 951;

        /// <summary>
        /// The first model over a fresh workbook passes both checks and loads. A second model over
        /// the same file then finds RT01 already in the database, so only the database check
        /// speaks.
        /// </summary>
        [Fact]
        public void LoadingTheSameTemplatesTwiceAsksBeforeOverwriting()
        {
            // Removes RT01 left by an earlier run; without this the first DuplicateCheck would
            // already report it and the first assertion would fail.
            Db.Execute("DELETE FROM M_ReportTemplates WHERE ReportTemplateCode = 'RT01'");
            var path = Book.Write("ReportTemplateExcel");

            var first = new LoadReportTemplateModel(path, new ReportTemplateExcelVersion(), User);
            // Concatenating the two results and comparing with "" asserts that each check returned
            // an empty string.
            Assert.Equal("", first.DuplicateCheckExcelCode() + first.DuplicateCheck());
            first.Load();

            // Same path and same workbook, so the in-workbook check is still empty and only the
            // database check can differ from the first model.
            var second = new LoadReportTemplateModel(path, new ReportTemplateExcelVersion(), User);
            Assert.Equal("", second.DuplicateCheckExcelCode());
            Assert.Contains("RT01：表紙", second.DuplicateCheck());
        }

        /// <summary>
        /// The override writes RT01 with another name into row 3 of the 帳票テンプレート sheet. The default
        /// workbook already carries RT01 (the test above shows "RT01：表紙"), so the code appears
        /// twice and DuplicateCheckExcelCode names it. Nothing is loaded, so the database is not
        /// touched.
        /// </summary>
        [Fact]
        public void TemplateCodeTwiceInOneWorkbookStopsTheLoad()
        {
            var path = Book.Write("ReportTemplateExcel", "帳票テンプレート | A3=RT01 | B3=裏表紙 | C3=帳票タイトル");

            Assert.Contains("RT01", new LoadReportTemplateModel(path, new ReportTemplateExcelVersion(), User).DuplicateCheckExcelCode());
        }

        /// <summary>
        /// Drives the delete through the page: a revision is written with the model, selected on
        /// the page, and removed with the page's command.
        /// </summary>
        [Fact]
        public void DeletingARevisionOnItsPageRemovesItFromMariaDBAndTheList()
        {
            // Year, Month and Revision come from LoadMasterTests through the static using; the
            // delete clears what an earlier run of this test left behind.
            Db.Execute("DELETE FROM M_StackAreaYears WHERE StackAreaYear = '2097'");
            new EntryStackAreaYearsModel(Year, Month, Revision, true, User, DateTime.Now).Execute();
            // The view model takes a Prism RegionManager as its constructor argument; Page.Create
            // passes it through reflection.
            var page = Page.Create("LoadStackAreaOrdererCategory", new RegionManager());
            // The property is captured once. The final assertion reads years.Value again, so it
            // shows that the command refreshed the list held by this same property.
            var years = Page.Get<ReactiveProperty<List<YearsListViewModel>>>(page, "StackAreaYears");
            // The command acts on this selection. Single throws if the entry written above is not
            // in the list, which stops the test before the delete.
            Page.Get<ReactiveProperty<YearsListViewModel>>(page, "SelectedStackAreaYears").Value = years.Value.Single(x => x.Year == Year);

            // The assertions right below rely on the command's effects being visible at once,
            // which the immediate scheduler set in Page.Create gives the reactive values.
            Page.Get<ReactiveCommand>(page, "DeleteStackAreaYearsCommand").Execute();

            Assert.Equal(0, Db.Scalar<long>("SELECT COUNT(*) FROM M_StackAreaYears WHERE StackAreaYear = '2097'"));
            Assert.DoesNotContain(years.Value, x => x.Year == Year);
        }

        /// <summary>
        /// Writes revisions 1 and 2 for one year and month, deletes revision 1 and checks that only
        /// revision 2 remains.
        /// </summary>
        [Fact]
        public void DeletedBasicUnitPriceRevisionLeavesTheOthers()
        {
            Db.Execute("DELETE FROM M_BasicUnitPriceYears WHERE BasicUnitPriceYear = '2097'");
            var model = new BasicUnitPriceModel();
            // The loop variable is short so that the final comparison against a short[] matches
            // the element type of BasicUnitPriceRevision.
            foreach (short revision in new short[] { 1, 2 })
            {
                model.EntryBasicUnitPriceYears(new MariaDB.DBEntities.BasicUnitPriceYearsDBEntity { BasicUnitPriceYear = Year, BasicUnitPriceMonth = Month, BasicUnitPriceRevision = revision, Enabled = true, UpdateUserCode = User, UpdateTimestamp = DateTime.Now });
            }
            // With revisions 1 and 2 stored, the call returns 3, one past the highest revision
            // present.
            Assert.Equal(3, model.GetBasicUnitPriceYearsMaxRevision(Year, Month));

            model.DeleteBasicUnitPriceYears(Year, Month, 1);

            // Filtering on Year leaves out revisions of other years still in the table; revision 1
            // is gone and 2 remains.
            Assert.Equal(new short[] { 2 }, model.GetBasicUnitPriceYears().Where(x => x.BasicUnitPriceYear == Year).Select(x => x.BasicUnitPriceRevision));
        }

        /// <summary>
        /// Each row pairs a workbook name with a COUNT query that must find exactly one link row
        /// for year 2097 once the matching load model has run.
        /// </summary>
        [Theory]
        [InlineData("DetailToCorrectionExcel", "SELECT COUNT(*) FROM C_DetailsToCorrections WHERE CorrectionYear = '2097' AND CorrectionCode = 'H005' AND DefaultSetting = 1 AND DefaultSettingValue = '19'")]
        [InlineData("DetailToExpenseKindAggregateExcel", "SELECT COUNT(*) FROM C_DetailsToExpenseKindAggregates WHERE ExpenseKindAggregateYear = '2097' AND ExpenseKindAggregateCode = 'EA05' AND DefaultSetting = 1")]
        public void CorrectionOrAggregateGivenToDetailsIsLoadedThroughItsCsv(string reader, string sql)
        {
            // FilePathElement wraps the workbook path; its WithoutExtension is used at the end to
            // find the CSV that the load goes through.
            var path = new FilePathElement(Book.Write(reader));
            // The reader name picks the model. Each model takes the path, its Excel version, and
            // the year, month and revision wrapped in its own element types.
            if (reader == "DetailToCorrectionExcel")
            {
                new LoadDetailToCorrectionModel(path, new DetailToCorrectionExcelVersion(), new CorrectionYearElement(Year), new CorrectionMonthElement(Month), new CorrectionRevisionElement(Revision)).Load();
            }
            else
            {
                new LoadDetailToExpenseKindAggregateModel(path, new DetailToExpenseKindAggregateExcelVersion(), new ExpenseKindAggregateYearElement(Year), new ExpenseKindAggregateMonthElement(Month), new ExpenseKindAggregateRevisionElement(Revision)).Load();
            }

            Assert.Equal(1, Db.Scalar<long>(sql));
            // The CSV named after the workbook with a .csv extension must be gone once Load
            // returns.
            Assert.False(System.IO.File.Exists(path.WithoutExtension + ".csv"));
        }

        /// <summary>
        /// Links a notice to one of two licences and checks that selecting the notice splits the
        /// page's licence lists accordingly.
        /// </summary>
        [Fact]
        public void NoticeLinkedToALicenceMovesToTheRegisteredList()
        {
            // Clears N901's links, the notice itself and the two test licences, so the inserts
            // below do not meet rows from an earlier run.
            Db.Execute("DELETE FROM C_NotificationsToLicenses WHERE NotificationCode = 'N901'");
            Db.Execute("DELETE FROM M_Notifications WHERE NotificationCode = 'N901'");
            Db.Execute("DELETE FROM LicenseUsers WHERE ProductKey IN ('PK-T1', 'PK-T2')");
            Db.Execute("INSERT INTO M_Notifications VALUES ('N901', NOW(), NOW(), NOW(), '試験のお知らせ', '本文', 999, 1, 1, NOW())");
            Db.Execute("INSERT INTO LicenseUsers VALUES ('PK-T1', 1, '試験1', 1), ('PK-T2', 1, '試験2', 1)");
            // The page reads the notification list when it is created, so N901 must already be in
            // M_Notifications here; Single below fails otherwise.
            var page = Page.Create("LinkNotificationToLicense", new RegionManager());
            var notice = Page.Get<List<KeyValueListViewModel>>(page, "Notifications").Single(x => x.Key == "N901");

            // The link is written after the page exists. Setting SelectedNotification afterwards
            // is what makes the page fill its two licence lists for N901.
            new NotificationToLicenseModel().Insert("N901", "PK-T1");
            Page.Get<ReactiveProperty<KeyValueListViewModel>>(page, "SelectedNotification").Value = notice;

            // PK-T1 is the only registered key, because every earlier link of N901 was deleted
            // above.
            Assert.Equal(new[] { "PK-T1" }, Page.Get<ObservableCollection<KeyValueListViewModel>>(page, "NotificationRegisteredLicenses").Select(x => x.Key));
            // The unregistered list can hold other licences in the database, so it is checked only
            // for PK-T2 being present and PK-T1 being absent.
            var unregistered = Page.Get<ObservableCollection<KeyValueListViewModel>>(page, "NotificationUnregisteredLicenses").Select(x => x.Key).ToList();
            Assert.Contains("PK-T2", unregistered);
            Assert.DoesNotContain("PK-T1", unregistered);
        }

        /// <summary>
        /// Seeds data version 41 and notification version 7, writes the raised data version, and
        /// checks that the page shows it after GetVersions.
        /// </summary>
        [Fact]
        public void RaisedDataVersionIsWrittenAndShownOnTheVersionPage()
        {
            Db.Execute("DELETE FROM M_Versions WHERE FileName IN ('PrivizoData', 'PrivizoNotification')");
            Db.Execute("INSERT INTO M_Versions VALUES ('PrivizoData', 41, 1, 1, NOW()), ('PrivizoNotification', 7, 1, 1, NOW())");
            var page = Page.Create("UpdateVersion", new RegionManager());
            // Held as a reference: GetVersions refreshes this same property, so its Value is read
            // again after the update.
            var staging = Page.Get<ReactivePropertySlim<long>>(page, "StagingDataVersion");
            Assert.Equal(41, staging.Value);

            // What UpdateDataVersion writes once confirmed: the staging version plus one.
            new VersionModel().Update(new MariaDB.DBEntities.VersionDBEntity { FileName = "PrivizoData", Version = staging.Value + 1, Enabled = true, UpdateUserCode = User, UpdateTimestamp = DateTime.Now });
            // GetVersions re-reads M_Versions into the staging properties of the view model.
            Page.Call(page, "GetVersions");

            // 41 seeded plus one written above gives 42.
            Assert.Equal(42, staging.Value);
            // The notification version stays at its seeded 7, so only the PrivizoData row changed.
            Assert.Equal(7, Page.Get<ReactivePropertySlim<long>>(page, "StagingNotificationVersion").Value);
        }

        /// <summary>
        /// Loads BC05's workbook once and checks a stored price. A second model over the same
        /// revision passes both workbook checks but is questioned by the database check.
        /// </summary>
        [Fact]
        public void LoadingTheSameBasicUnitPriceRevisionTwiceAsksBeforeOverwriting()
        {
            // Clears year 2097 from the price, detail and unit-price-kind link tables, so neither
            // the first database check nor the display-code check finds old rows.
            Db.Execute("DELETE FROM M_BasicUnitPrices WHERE BasicUnitPriceYear = '2097'");
            Db.Execute("DELETE FROM M_BasicUnitPriceDetails WHERE BasicUnitPriceYear = '2097'");
            Db.Execute("DELETE FROM C_UnitPriceKindsToBasicUnitPrices WHERE BasicUnitPriceYear = '2097'");
            // Called before the model is built, with the same year, month, revision and BC05 that
            // the model receives; the next test calls it the same way.
            Privizo.MasterMaintenance.Models.DuplicateChecks.BasicUnitPriceDisplayCodeStore.Create(Year, Month, Revision, "BC05");
            var path = Book.Write("BasicUnitPriceExcel");

            var first = new LoadBasicUnitPriceModel(Year, Month, Revision, "BC05", path, new BasicUnitPriceExcelVersion(), User);
            Assert.Equal("", first.DuplicateCheckExcelCode() + first.DuplicateCheckExcelDisplayCode() + first.DuplicateCheck());
            first.Load();
            // 12000 is the price that the default BasicUnitPriceExcel workbook gives B500 under
            // BC05.
            Assert.Equal(12000m, Db.Scalar<decimal>("SELECT UnitPrice FROM M_BasicUnitPriceDetails WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode = 'BC05' AND BasicUnitPriceCode = 'B500'"));

            var second = new LoadBasicUnitPriceModel(Year, Month, Revision, "BC05", path, new BasicUnitPriceExcelVersion(), User);
            // The workbook is unchanged, so both workbook checks stay empty; the loaded B500 is
            // what DuplicateCheck reports.
            Assert.Equal("", second.DuplicateCheckExcelCode() + second.DuplicateCheckExcelDisplayCode());
            Assert.Contains("B500", second.DuplicateCheck());
        }

        /// <summary>
        /// The workbook has no repeated codes of its own, but one of its display codes is already
        /// used by another category linked to the same unit price kind.
        /// </summary>
        [Fact]
        public void DisplayCodeInUseByAnotherCategoryOfTheSameUnitPriceKindIsQuestioned()
        {
            Db.Execute("DELETE FROM M_BasicUnitPrices WHERE BasicUnitPriceYear = '2097'");
            Db.Execute("DELETE FROM C_UnitPriceKindsToBasicUnitPrices WHERE BasicUnitPriceYear = '2097'");
            // Gives category BC06 a price whose display code is D500, for 2097 month 01 revision
            // 1.
            Db.Execute("INSERT INTO M_BasicUnitPrices VALUES ('2097', '01', 1, 'BC06', 'X001', 'D500', '他分類', NULL, NULL, NULL, NULL, 1, 1, 1, NOW())");
            Db.Execute("DELETE FROM M_BasicUnitPriceCategories WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode IN ('BC05', 'BC06')");
            Db.Execute("INSERT INTO M_BasicUnitPriceCategories VALUES ('2097', '01', 1, 'BC05', '分類5', 5, 1, 1, NOW()), ('2097', '01', 1, 'BC06', '分類6', 6, 1, 1, NOW())");
            // Unit price kind UD97 links both BC05 and BC06, which puts the two categories into
            // one kind.
            Db.Execute("INSERT INTO C_UnitPriceKindsToBasicUnitPrices VALUES ('UD97', '2097', '04', 1, '2097', '01', 1, 'BC05', 1), ('UD97', '2097', '04', 1, '2097', '01', 1, 'BC06', 2)");

            Privizo.MasterMaintenance.Models.DuplicateChecks.BasicUnitPriceDisplayCodeStore.Create(Year, Month, Revision, "BC05");
            var model = new LoadBasicUnitPriceModel(Year, Month, Revision, "BC05", Book.Write("BasicUnitPriceExcel"), new BasicUnitPriceExcelVersion(), User);

            Assert.Equal("", model.DuplicateCheckExcelCode());
            // D500 collides with BC06's price under UD97, so the display-code check names it.
            Assert.Contains("D500", model.DuplicateCheckExcelDisplayCode());
        }

        /// <summary>
        /// A correction code that is absent from the code master raises an alert. Once the code is
        /// added, the same model raises none and loads.
        /// </summary>
        [Fact]
        public void CorrectionMissingFromTheCodeMasterIsQuestionedAndThenLoaded()
        {
            Db.Execute("DELETE FROM M_CorrectionCodes WHERE CorrectionCode = 'H900'");
            Db.Execute("DELETE FROM M_CorrectionSelectionValues WHERE CorrectionYear = '2097'");
            var path = Book.Write("CorrectionExcel");

            // Takes a list of workbook paths; here the list holds one.
            var model = new LoadCorrectionModel(Year, Month, Revision, new List<string> { path }, new CorrectionExcelVersion(), User);
            Assert.True(model.TryGetAlertMessage(out var message));
            Assert.Contains("補正コードマスタに登録されていません", message);

            // The same model instance now reports no alert, so TryGetAlertMessage reads the code
            // master on each call and not only when the model is built.
            Db.Execute("INSERT INTO M_CorrectionCodes (CorrectionCode, CorrectionName, CorrectionType, Enabled) VALUES ('H900', '試験補正', '10', 1)");
            Assert.False(model.TryGetAlertMessage(out _));
            model.Load();

            // 1.25 and 選択一 are the constant value and first selection value that the default
            // CorrectionExcel workbook holds for H900.
            Assert.Equal("1.25", Db.Scalar<string>("SELECT ConstantValue FROM M_CorrectionConstantValues WHERE CorrectionYear = '2097' AND CorrectionCode = 'H900'"));
            Assert.Equal("選択一", Db.Scalar<string>("SELECT SelectionDisplayValue FROM M_CorrectionSelectionValues WHERE CorrectionYear = '2097' AND CorrectionCode = 'H900' AND SelectionSequence = 1"));
        }

        /// <summary>
        /// The first load of SC01 raises no alert. A second model for the same orderer category
        /// finds SC01 registered and warns before replacing it.
        /// </summary>
        [Fact]
        public void SiteClosingCorrectionOfASectionAlreadyRegisteredIsQuestionedBeforeItIsReplaced()
        {
            Db.Execute("DELETE FROM M_SiteClosingCorrections WHERE SiteClosingCorrectionYear = '2097'");
            // Re-creates the three accomplish codes, so the ones the workbook refers to exist.
            Db.Execute("DELETE FROM M_SiteClosingCorrectionAccomplishCodes WHERE AccomplishCode IN ('AC01', 'AC02', 'AC03')");
            Db.Execute("INSERT INTO M_SiteClosingCorrectionAccomplishCodes VALUES ('AC01', '4週8休', NULL, 1, 1, NOW()), ('AC02', '4週7休', NULL, 1, 1, NOW()), ('AC03', '4週6休', NULL, 1, 1, NOW())");
            // The override puts AC02 and AC03 into I1 and J1 of the 現場閉所補正 sheet.
            var path = Book.Write("SiteClosingCorrectionExcel", "現場閉所補正 | I1=AC02 | J1=AC03");

            var first = new LoadSiteClosingCorrectionModel(Year, Month, Revision, "SC01", path, new SiteClosingCorrectionExcelVersion(), User);
            // The check runs first and TryGetAlertMessage then reports its outcome. The alert is
            // passed as the message of Assert.False, so a failure prints it.
            first.CheckNormalSiteClosingCorrectionRegistered();
            Assert.False(first.TryGetAlertMessage(out var alert), alert);
            first.Execute();
            Assert.Equal("市場単価補正", Db.Scalar<string>("SELECT MarketUnitPriceCorrectionDisplayName FROM M_SiteClosingCorrections WHERE SiteClosingCorrectionYear = '2097' AND SiteClosingCorrectionOrdererCategoryCode = 'SC01'"));

            var second = new LoadSiteClosingCorrectionModel(Year, Month, Revision, "SC01", path, new SiteClosingCorrectionExcelVersion(), User);
            second.CheckNormalSiteClosingCorrectionRegistered();
            // SC01 was written by the first Execute, so the second check finds it and the alert
            // contains 上書き.
            Assert.True(second.TryGetAlertMessage(out var message));
            Assert.Contains("上書き", message);
        }

        /// <summary>
        /// Loads a yardstick under PO01/PS01, checks that a second load is questioned, and copies
        /// the loaded revision to standard category PS02.
        /// </summary>
        [Fact]
        public void YardstickIsLoadedWithItsSheetsAndPastedToAnotherCategory()
        {
            // The delete filters on year only, so it also clears PS02 rows that an earlier
            // Duplicate left behind.
            foreach (var table in new[] { "M_Yardsticks", "M_YardstickUnitPriceTables" })
            {
                Db.Execute($"DELETE FROM {table} WHERE YardstickYear = '2097'");
            }
            var path = Book.Write("YardstickExcel");
            var model = new LoadYardstickModel(Year, Month, Revision, "PO01", "PS01", new List<string> { path }, new YardstickExcelVersion(), User);
            Assert.Equal("", model.DuplicateCheckExcelCode() + model.DuplicateCheck());
            model.Load();
            // A new model over the same workbook sees the rows just loaded, and its DuplicateCheck
            // message contains 上書き.
            Assert.Contains("上書き", new LoadYardstickModel(Year, Month, Revision, "PO01", "PS01", new List<string> { path }, new YardstickExcelVersion(), User).DuplicateCheck());

            // This constructor takes a source year, month, revision, orderer and standard
            // category, then the same for the target, then the user. Duplicate copies from PS01
            // into PS02.
            new LoadYardstickModel(Year, Month, Revision, "PO01", "PS01", Year, Month, Revision, "PO01", "PS02", User).Duplicate();

            foreach (var table in new[] { "M_Yardsticks", "M_YardstickUnitPriceTables" })
            {
                // Each table must hold PS01 rows, and the same number of rows under PS02.
                var loaded = Db.Scalar<long>($"SELECT COUNT(*) FROM {table} WHERE YardstickYear = '2097' AND YardstickStandardCategoryCode = 'PS01'");
                Assert.True(loaded > 0, table);
                Assert.Equal(loaded, Db.Scalar<long>($"SELECT COUNT(*) FROM {table} WHERE YardstickYear = '2097' AND YardstickStandardCategoryCode = 'PS02'"));
            }
        }
    }
}
