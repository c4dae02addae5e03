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
        /// The rounding settings' breakdown page as HasuuSetteiView hosts it: on OK the title unit
        /// price rule goes into the estimate's settings and into every heading, except one whose
        /// rule was set on its own.
        /// </summary>
        [Fact]
        public void BreakdownRoundingReachesHeadingsNotSetOnTheirOwn()
        {
            var manager = Estimate.Open();
            var construction = manager.Construction;
            // As the round-setting master gives them: every cut-off a real unit (the page reads no "none").
            foreach (var property in construction.RoundSetting.Classification.GetType().GetProperties().Where(x => x.PropertyType == typeof(PriceRoundSettingEntity)))
                ((PriceRoundSettingEntity)property.GetValue(construction.RoundSetting.Classification)).YenStopLength.Value = YenStopLengthType.YenStop1;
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
    }
}
