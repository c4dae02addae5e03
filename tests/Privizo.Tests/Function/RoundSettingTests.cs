using System.Linq;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Function.HasuuSettei.Model;
using Privizo.Function.HasuuSettei.ViewModel;
using Privizo.Types;
using Xunit;

namespace Privizo.Tests.Function
{
    public class RoundSettingTests
    {
        /// <summary>
        /// The small estimate with its breakdown rules as the round-setting master gives them:
        /// every cut-off a real unit (the page reads no "none").
        /// </summary>
        static Core.Managers.ConstructionManager Open()
        {
            var manager = Estimate.Open();
            var classification = manager.Construction.RoundSetting.Classification;
            foreach (var property in classification.GetType().GetProperties().Where(x => x.PropertyType == typeof(PriceRoundSettingEntity)))
                ((PriceRoundSettingEntity)property.GetValue(classification)).YenStopLength.Value = YenStopLengthType.YenStop1;
            return manager;
        }

        /// <summary>
        /// The rounding settings' breakdown page as HasuuSetteiView hosts it: on OK the title unit
        /// price rule goes into the estimate's settings and into every heading, except one whose
        /// rule was set on its own.
        /// </summary>
        [Fact]
        public void BreakdownRoundingReachesHeadingsNotSetOnTheirOwn()
        {
            var manager = Open();
            var construction = manager.Construction;
            var own = new ClassificationStackEntity(construction.RoundSetting.Classification, Enumerable.Empty<Core.Entities.Expenses.ExpenseKindAggregateEntity>());
            manager.StackManager.Add(construction.StackNodes.RootStackId, own);
            own.RoundSettings.IsIndividualRoundSettingTitleUnitPrice.Value = true;
            var ownLength = own.RoundSettings.TitleUnitPriceRoundSetting.RoundLength.Value;
            var heading = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().First(x => x.Name.Value == "土工");

            var page = new HasuuUchiwakeViewModel(new HasuuBunruiNode("内訳", HasuuSetteiViewType.Uchiwake));
            var length = ownLength + 2;
            page.RpIsDivideLevel.Value = false;
            page.RpTitleTankaMarumeRoundPosition.Value = length;
            Assert.True(page.IsChanged());
            page.ReflectRoundSetting();

            Assert.Equal(length, construction.RoundSetting.Classification.TitleUnitPriceRoundSetting.RoundLength.Value);
            Assert.Equal(length, heading.RoundSettings.TitleUnitPriceRoundSetting.RoundLength.Value);
            Assert.Equal(ownLength, own.RoundSettings.TitleUnitPriceRoundSetting.RoundLength.Value);
            Assert.False(page.IsChanged());
        }

        /// <summary>
        /// The same page with the level split on: the heading "土工" takes the split's title unit
        /// price rule, and the heading whose rule was set on its own keeps it.
        /// </summary>
        [Fact]
        public void SplitBreakdownRoundingReachesHeadingsNotSetOnTheirOwn()
        {
            var manager = Open();
            var construction = manager.Construction;
            var own = new ClassificationStackEntity(construction.RoundSetting.Classification, Enumerable.Empty<Core.Entities.Expenses.ExpenseKindAggregateEntity>());
            manager.StackManager.Add(construction.StackNodes.RootStackId, own);
            own.RoundSettings.IsIndividualRoundSettingTitleUnitPrice.Value = true;
            own.RoundSettings.TitleUnitPriceRoundSetting.RoundLength.Value = 1;
            var heading = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().First(x => x.Name.Value == "土工");

            var page = new HasuuUchiwakeViewModel(new HasuuBunruiNode("内訳", HasuuSetteiViewType.Uchiwake));
            page.RpIsDivideLevel.Value = true;
            page.RpCommonDivideLevel.Value = 9;
            page.RpCommonLowerTitleTankaMarumeRoundPosition.Value = -4;
            page.ReflectRoundSetting();

            Assert.Equal(-4, heading.RoundSettings.TitleUnitPriceRoundSetting.RoundLength.Value);
            Assert.Equal(1, own.RoundSettings.TitleUnitPriceRoundSetting.RoundLength.Value);
        }
    }
}
