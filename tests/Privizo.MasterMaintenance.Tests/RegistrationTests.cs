using System.Collections.ObjectModel;
using System.Linq;
using Prism.Regions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls;
using Reactive.Bindings;
using Xunit;

namespace Privizo.MasterMaintenance.Tests
{
    [Collection("MariaDB")]
    public class RegistrationTests
    {
        private static readonly string[] Links =
        {
            "BasicUnitPrice", "MachineLoss", "PriceTable", "ExpenseKind", "StackArea", "Correction", "SiteClosingCorrection", "ExpenseKindAggregate", "Report",
        };

        [Fact]
        public void UnitPriceKindBuiltOnItsPageIsRegisteredAndReadBack()
        {
            foreach (var table in new[] { "BasicUnitPrices", "MachineLosses", "PriceTables", "ExpenseKinds", "StackAreas", "Corrections", "SiteClosingCorrections", "ExpenseKindAggregates", "Reports" })
            {
                Db.Execute($"DELETE FROM C_UnitPriceKindsTo{table} WHERE UnitPriceDistrictCode = 'UD98'");
            }
            Db.Execute("DELETE FROM M_UnitPriceDistricts WHERE UnitPriceDistrictCode = 'UD98'");
            Db.Execute("DELETE FROM M_UnitPriceYears WHERE UnitPriceDistrictCode = 'UD98'");
            Db.Execute("DELETE FROM M_BasicUnitPriceCategories WHERE BasicUnitPriceYear = '2097' AND BasicUnitPriceCategoryCode = 'BC98'");
            Db.Execute("INSERT INTO M_UnitPriceDistricts VALUES ('UD98', '試験地区', 9998, 1, 1, NOW())");
            Db.Execute("INSERT INTO M_UnitPriceYears VALUES ('UD98', '2097', '04', 1, 0, 1, 1, NOW())");
            Db.Execute("INSERT INTO M_BasicUnitPriceCategories VALUES ('2097', '01', 1, 'BC98', '試験分類', 1, 1, 1, NOW())");

            var page = Page.Create("RegistrationUnitPriceKind", new RegionManager());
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
            var check = (ModelResult)typeof(RegistrationUnitPriceKindModel).GetMethod("CheckEnableEntityUnitKind").Invoke(model, entities);
            Assert.Contains("機械損料", check.ToString());
            Assert.DoesNotContain("基礎単価", check.ToString());
            var entry = (ModelResult)typeof(RegistrationUnitPriceKindModel).GetMethod("EntryUnitPriceKind").Invoke(model, entities);
            Assert.False(entry.HasError(), entry.ToString());

            Assert.Equal(1, Db.Scalar<long>("SELECT COUNT(*) FROM C_UnitPriceKindsToBasicUnitPrices WHERE UnitPriceDistrictCode = 'UD98' AND UnitPriceMonth = '04' AND BasicUnitPriceCategoryCode = 'BC98' AND Priority = 1"));
            Assert.Equal(1, Db.Scalar<long>("SELECT COUNT(*) FROM C_UnitPriceKindsToCorrections WHERE UnitPriceDistrictCode = 'UD98' AND CorrectionMonth = '02' AND CorrectionRevision = 3"));

            var selected = years.Value;
            years.Value = null;
            years.Value = selected;
            Assert.Equal("BC98", Page.Get<ReactiveProperty<ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>>>(page, "RegisteredBasicUnitPrices").Value.Single().BasicUnitPriceCategoryCode);
        }
    }
}
