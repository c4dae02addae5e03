using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Types;
using System.Linq;
using Xunit;

namespace Privizo.Core.Tests
{
    [Collection("CoreContext")]
    public class EstimateCalculationTests
    {
        [Fact]
        public void PricesAreRecalculatedUpTheTreeAfterAnEdit()
        {
            var manager = ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            var stacks = manager.StackManager;
            var root = manager.Construction.StackNodes.RootStackId;
            var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
            heading.SurveyQuantity.Value = "1";
            stacks.Add(root, heading);
            BasicUnitPriceStackEntity Price(string unitPrice, string quantity)
            {
                var stack = new BasicUnitPriceStackEntity(BasicUnitPriceType.Material);
                stack.SourceUnitPrice.Value = unitPrice;
                stack.InputUnitPrice.Value = unitPrice;
                stack.SourceQuantity.Value = quantity;
                stacks.Add(heading.StackId, stack);
                stacks.CalculateUpper(stack.StackId);
                return stack;
            }
            var gravel = Price("1200", "3");
            var formwork = Price("800.5", "2");

            gravel.SourceQuantity.Value = "5";
            stacks.CalculateUpper(gravel.StackId);

            Assert.Equal(6000m, gravel.Price.ToDecimal());
            Assert.Equal(1601m, formwork.Price.ToDecimal());
            Assert.Equal(7601m, heading.TotalPrice.ToDecimal());
        }
    }
}
