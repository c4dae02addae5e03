/*
 * Covers registering what a unit price kind and a price table kind link to, and the display-code
 * checks that question such a registration, against the MariaDB test database. The unit price kind
 * test fills the RegistrationUnitPriceKind page through reflection and hands the entities the page
 * builds to RegistrationUnitPriceKindModel. The other two tests seed rows and call the duplicate
 * checkers and models directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Regions;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Entities;
using Privizo.MasterMaintenance.Excels.Tests;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls;
using Reactive.Bindings;
using Xunit;

namespace Privizo.MasterMaintenance.Tests
{
    [Collection("MariaDB")]
    public class RegistrationTests
    {
        /// <summary>
        /// Suffixes of the page's CreateUnitPriceKindTo…Entity methods. They are listed in the
        /// order in which CheckEnableEntityUnitKind and EntryUnitPriceKind take their parameters,
        /// because the entities are passed positionally through reflection; a different order hands
        /// a method arguments of the wrong type.
        /// </summary>
        private static readonly string[] Links =
        {
            "BasicUnitPrice", "MachineLoss", "PriceTable", "ExpenseKind", "StackArea", "Correction", "SiteClosingCorrection", "ExpenseKindAggregate", "Report",
        };

        /// <summary>
        /// Picks a district and year on the page, adds a basic unit price category and a correction
        /// to its lists, registers through the model, and checks that the rows are written and read
        /// back.
        /// </summary>
        [Fact]
        public void UnitPriceKindBuiltOnItsPageIsRegisteredAndReadBack()
        {
            // Clears UD98 from every link table, so the counts below see only this run's rows.
            foreach (var table in new[] { "BasicUnitPrices", "MachineLosses", "PriceTables", "ExpenseKinds", "StackAreas", "Corrections", "SiteClosingCorrections", "ExpenseKindAggregates", "Reports" })
            {
                Db.Execute($"DELETE FROM C_UnitPriceKindsTo{table} WHERE UnitPriceDistrictCode = 'UD98'");
            }
            Db.Execute("DELETE FROM M_UnitPriceDistricts WHERE UnitPriceDistrictCode = 'UD98'");
            Db.Execute("DELETE FROM M_UnitPriceYears WHERE UnitPriceDistrictCode = 'UD98'");
            Db.Execute("DELETE FROM M_BasicUnitPriceCategories WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode = 'BC98'");
            // Seeds district UD98 with one year, 2097 month 04, and category BC98 for 2097 month
            // 01 revision 1.
            Db.Execute("INSERT INTO M_UnitPriceDistricts VALUES ('UD98', '試験地区', 9998, 1, 1, NOW())");
            Db.Execute("INSERT INTO M_UnitPriceYears VALUES ('UD98', '2097', '04', 1, 0, 1, 1, NOW())");
            Db.Execute("INSERT INTO M_BasicUnitPriceCategories VALUES ('2097', '01', 1, 'BC98', '試験分類', 1, 1, 1, NOW())");

            var page = Page.Create("RegistrationUnitPriceKind", new RegionManager());
            // Selecting the district fills UnitPriceYears. Single on the next line relies on UD98
            // having exactly the one year seeded above.
            Page.Get<ReactiveProperty<KeyValueListViewModel>>(page, "SelectedUnitPriceDistrict").Value =
                Page.Get<ReactiveProperty<ObservableCollection<KeyValueListViewModel>>>(page, "UnitPriceDistricts").Value.Single(x => x.Key == "UD98");
            var years = Page.Get<ReactiveProperty<YearsListViewModel>>(page, "SelectedUnitPriceYears");
            years.Value = Page.Get<ReactiveProperty<ObservableCollection<YearsListViewModel>>>(page, "UnitPriceYears").Value.Single();
            Page.Get<ReactiveProperty<ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>>>(page, "RegisteredBasicUnitPrices").Value
                .Add(new UnitPriceKindToBasicUnitPriceListItemViewModel("2097", "01", 1, "BC98", "試験分類"));
            Page.Get<ReactiveProperty<ObservableCollection<YearsListViewModel>>>(page, "RegisteredCorrections").Value.Add(new YearsListViewModel("2097", "02", 3));

            // The entities as the page's Entry builds them, handed to the model in the same order.
            var entities = Links.Select(link => Page.Call(page, $"CreateUnitPriceKindTo{link}Entity")).ToArray();
            var model = new RegistrationUnitPriceKindModel("UD98", "2097", "04", 1);
            // The check names the kinds that were left without links: machine loss (機械損料) had
            // nothing added, so it is named, while basic unit price (基礎単価), filled with BC98, is
            // not.
            var check = (ModelResult)typeof(RegistrationUnitPriceKindModel).GetMethod("CheckEnableEntityUnitKind").Invoke(model, entities);
            Assert.Contains("機械損料", check.ToString());
            Assert.DoesNotContain("基礎単価", check.ToString());
            var entry = (ModelResult)typeof(RegistrationUnitPriceKindModel).GetMethod("EntryUnitPriceKind").Invoke(model, entities);
            // The result's text is given as the failure message.
            Assert.False(entry.HasError(), entry.ToString());

            Assert.Equal(1, Db.Scalar<long>("SELECT COUNT(*) FROM C_UnitPriceKindsToBasicUnitPrices WHERE UnitPriceDistrictCode = 'UD98' AND UnitPriceMonth = '04' AND BasicUnitPriceCategoryCode = 'BC98' AND Priority = 1"));
            Assert.Equal(1, Db.Scalar<long>("SELECT COUNT(*) FROM C_UnitPriceKindsToCorrections WHERE UnitPriceDistrictCode = 'UD98' AND CorrectionMonth = '02' AND CorrectionRevision = 3"));

            // Clearing the selected year and setting it back makes the page reload its registered
            // lists. The single BC98 entry read afterwards therefore comes from MariaDB, not from
            // the item added by hand above.
            var selected = years.Value;
            years.Value = null;
            years.Value = selected;
            Assert.Equal("BC98", Page.Get<ReactiveProperty<ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>>>(page, "RegisteredBasicUnitPrices").Value.Single().BasicUnitPriceCategoryCode);
        }

        [Fact]
        public void CategoryWhoseDisplayCodeIsAlreadyInTheKindIsQuestioned()
        {
            // BC07 and BC08 each get a price with display code DUP; BC09's price uses OTHER.
            Db.Execute("DELETE FROM M_BasicUnitPrices WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode IN ('BC07', 'BC08', 'BC09')");
            Db.Execute("INSERT INTO M_BasicUnitPrices VALUES ('2097', '01', 1, 'BC07', 'X1', 'DUP', '一', NULL, NULL, NULL, NULL, 1, 1, 1, NOW()), ('2097', '01', 1, 'BC08', 'X2', 'DUP', '二', NULL, NULL, NULL, NULL, 1, 1, 1, NOW()), ('2097', '01', 1, 'BC09', 'X3', 'OTHER', '三', NULL, NULL, NULL, NULL, 1, 1, 1, NOW())");
            // The kind already holds BC07.
            var registered = new[] { new UnitPriceKindToBasicUnitPriceCategory("UD98", "2097", "04", 1, "2097", "01", 1, "BC07") };

            // Adding BC08 would bring a second DUP into the kind, so it is questioned. BC09 shares
            // no display code and yields an empty message.
            Assert.Contains("DUP", new BasicUnitPriceDisplayCodeDuplicateChecker("2097", "01", 1, "BC08", registered).GetAlertMessage());
            Assert.Equal("", new BasicUnitPriceDisplayCodeDuplicateChecker("2097", "01", 1, "BC09", registered).GetAlertMessage());
        }

        /// <summary>
        /// A yardstick and a construction package revision that share display code DUPX are
        /// combined into one price table kind, which is then questioned, registered, read back and
        /// deleted.
        /// </summary>
        [Fact]
        public void PriceTableKindIsQuestionedForSharedDisplayCodesThenRegisteredAndRemoved()
        {
            Db.Execute("DELETE FROM M_Yardsticks WHERE YardstickYear = '2097' AND YardstickOrdererCategoryCode = 'PO03'");
            Db.Execute("DELETE FROM M_ConstructionPackages WHERE ConstructionPackageYear = '2097' AND ConstructionPackageOrdererCategoryCode = 'PO03'");
            // Loads the yardstick into month 01 and the construction package into month 02, each
            // with DUPX written into B2 of the 基本情報 sheet.
            new LoadYardstickModel("2097", "01", 1, "PO03", "PS01", new List<string> { Book.Write("YardstickExcel", "基本情報 | B2=DUPX") }, new YardstickExcelVersion(), 951).Load();
            new LoadConstructionPackageModel("2097", "02", 1, "PO03", "PS01", new List<string> { Book.Write("ConstructionPackageExcel", "基本情報 | B2=DUPX") }, new ConstructionPackageExcelVersion(), 951, DateTime.Now).Load();
            // The kind names both loaded revisions for orderer category PO03.
            var kind = new PriceTableKindDBEntity
            {
                PriceTableYear = "2097", PriceTableMonth = "03", PriceTableRevision = 1, PriceTableOrdererCategoryCode = "PO03",
                YardstickYear = "2097", YardstickMonth = "01", YardstickRevision = 1,
                ConstructionPackageYear = "2097", ConstructionPackageMonth = "02", ConstructionPackageRevision = 1, Enabled = true,
            };

            // With check type None the checker reports DUPX; with Yardstick it reports nothing.
            Assert.Contains("DUPX", new PriceTableDisplayCodeDuplicateChecker(kind, PriceTableKindCheckType.None).GetAlertMessage());
            Assert.Equal("", new PriceTableDisplayCodeDuplicateChecker(kind, PriceTableKindCheckType.Yardstick).GetAlertMessage());

            var model = new RegistrationPriceTableKindModel();
            Assert.False(model.EntryPriceTableKind(kind).HasError());
            // The kind is read back by its year, month, revision and orderer category, with the
            // construction package month stored as given.
            Assert.Equal("02", model.GetPriceTableKind("2097", "03", 1, "PO03").ConstructionPackageMonth);
            Assert.False(model.DeletePriceTableYears("2097", "03", 1, "PO03").HasError());
            // After the delete, the same lookup returns null.
            Assert.Null(model.GetPriceTableKind("2097", "03", 1, "PO03"));
        }
    }
}
