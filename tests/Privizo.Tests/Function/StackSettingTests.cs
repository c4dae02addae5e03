using System;
using System.Linq;
using Privizo.Function.StackSetting.ViewModel;
using Privizo.Model.OriginalBasicUnitPrice;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using Xunit;

namespace Privizo.Tests.Function
{
    public class StackSettingTests
    {
        /// <summary>
        /// The estimate settings' basic-information page as StackSettingViewModel saves it: a
        /// construction period start that the user clears is a change to save.
        /// </summary>
        [Fact]
        public void AClearedConstructionPeriodIsAChangeToSave()
        {
            var construction = Estimate.Open().Construction;
            construction.ConstructionPeriodStart.Value = new DateTime(2024, 4, 1);
            var page = new ConstructionInformationSettingViewModel();
            page.Initialize();

            page.RpConstructionPeriodStart.Value = null;

            Assert.True(page.IsUpdateTarget());
        }

        /// <summary>
        /// The own basic-unit-price categories page with one stored category: renaming it is a
        /// change to save.
        /// </summary>
        [SQLiteFact]
        public void ARenamedOwnCategoryIsAChangeToSave()
        {
            TestFolder.Reset();
            Estimate.Open();
            var code = OriginalBasicUnitPriceDBManager.CreateOriginalCategoryCode(1);
            OriginalBasicUnitPriceDBManager.OriginalCategoryBulkUpdate(new[]
            {
                new BasicUnitPriceAggregateDBEntity { BasicUnitPriceAggregateCategoryCode = code, BasicUnitPriceAggregateCategoryName = "資材", BasicUnitPriceType = BasicUnitPriceType.Material, DisplayOrder = 1 },
            }, null, null);
            var page = new OriginalBasicUnitPriceAggregateCategorySettingViewModel();
            page.Initialize();

            page.Categories.Single(x => x.AggregateCategoryCode == code).RpName.Value = "自社資材";

            Assert.True(page.IsUpdateTarget());
        }
    }
}
