/*
 * Checks recalculation up the stack tree. After a row's values change, CalculateUpper recomputes
 * that row, a sundry expense that targets it and the heading total, applying the heading's round
 * setting. Packages are checked in both the main tree and the floated tree. An aggregate tree item
 * is checked for totalling a change up every level and for undoing it.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.RoundSetting;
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
        public void PricesAreRecalculatedUpTheTreeAfterAnEditWithTheOrderersRounding()
        {
            // The round setting is changed on the new construction before Open, so the heading
            // created from it carries this rule.
            var construction = ConstructionFixture.NewConstruction();
            // The orderer's rule for the prices of rows under a heading: down to hundreds of yen.
            construction.RoundSetting.Classification.DetailsPriceRoundSetting = new PriceRoundSettingEntity(
                new IsYenStopElement(false), new YenStopLengthElement(YenStopLengthType.None), new YenStopMethodElement(RoundMethodType.None),
                new IsSignificantDigitsElement(false), new SignificantDigitsLengthElement(0), new SignificantDigitsMethodElement(RoundMethodType.None),
                new RoundLengthElement(-2), new RoundMethodElement(RoundMethodType.RoundDown));
            var manager = ConstructionFixture.Open(construction);
            var stacks = manager.StackManager;
            var root = manager.Construction.StackNodes.RootStackId;
            var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
            heading.SurveyQuantity.Value = "1";
            stacks.Add(root, heading);
            // Each row is recalculated upward as soon as it is added, so the heading total
            // includes it before the next row is added.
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
            // 800.5 × 2 = 1601 is rounded down to hundreds, 1600. Gravel is at first 1200 × 3 =
            // 3600.
            var formwork = Price("800.5", "2");
            // A sundry expense of 15 % on the gravel alone.
            gravel.IsSundryExpenseTargets[1].Value = true;
            var sundry = new SundryExpenseStackEntity();
            sundry.SundryExpenseProcessType.Value = SundryExpenseProcessType.Rate;
            sundry.SundryExpenseNumber.Value = 1;
            sundry.Rate.Value = "0.15";
            // The sundry is added without a recalculation of its own; the recalculation of gravel
            // below brings its price up to date.
            stacks.Add(heading.StackId, sundry);

            gravel.SourceQuantity.Value = "5";
            // 5 × 1200 = 6000, the sundry's 15 % of it is 900, and the heading total is 6000 +
            // 1600 + 900 = 8500.
            stacks.CalculateUpper(gravel.StackId);

            Assert.Equal(6000m, gravel.Price.ToDecimal());
            Assert.Equal(1600m, formwork.Price.ToDecimal());
            Assert.Equal(900m, sundry.Price.ToDecimal());
            Assert.Equal(8500m, heading.TotalPrice.ToDecimal());
        }

        [Fact]
        public void APackageInTheFloatedTreeIsRecalculatedThere()
        {
            var manager = ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            var stacks = manager.StackManager;
            var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
            stacks.AddPDFFloatedStackNodes(manager.Construction.PDFFloatedStackNodes.RootStackId, heading);
            // A package without detail rows, holding an old price.
            var package = new ConstructionPackageStackEntity(Enumerable.Empty<ConstructionPackageRoundSettingEntity>(), StackType.ConstructionPackage);
            package.SurveyUnitPrice.Value = "500";
            package.SourceQuantity.Value = "2";
            package.Price.Value = "1000";
            stacks.AddPDFFloatedStackNodes(heading.StackId, package);

            // The package has no detail rows, so recalculating it in the floated tree drops its
            // unit price and price from 500 and 1000 to 0, and the heading total with them.
            stacks.CalculateUpper(package.StackId, true);

            Assert.Equal(new[] { 0m, 0m, 0m }, new[] { package.SurveyUnitPrice.ToDecimal(), package.Price.ToDecimal(), heading.TotalPrice.ToDecimal() });
        }

        [Fact]
        public void APackageWithAUserEnteredUnitPriceIsRepricedWhenItsQuantityChanges()
        {
            var manager = ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            var stacks = manager.StackManager;
            var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
            stacks.Add(manager.Construction.StackNodes.RootStackId, heading);
            var package = new ConstructionPackageStackEntity(Enumerable.Empty<ConstructionPackageRoundSettingEntity>(), StackType.ConstructionPackage);
            package.SourceSurveyUnitPrice.Value = "1200";
            package.SurveyUnitPrice.Value = "1200";
            package.IsUserInputUnitPrice.Value = true;
            package.SourceQuantity.Value = "3";
            stacks.Add(heading.StackId, package);

            stacks.CalculateUpper(package.StackId);
            Assert.Equal(new[] { 3600m, 3600m }, new[] { package.Price.ToDecimal(), heading.TotalPrice.ToDecimal() });
            package.SourceQuantity.Value = "5";
            // The user-entered unit price is kept, and only the price follows the quantity: 1200 ×
            // 5 = 6000.
            stacks.CalculateUpper(package.StackId);
            Assert.Equal(new[] { 1200m, 6000m, 6000m }, new[] { package.SurveyUnitPrice.ToDecimal(), package.Price.ToDecimal(), heading.TotalPrice.ToDecimal() });
        }

        [Fact]
        public void AnAggregatePriceInputIsTotalledUpEveryLevelAndUndone()
        {
            // No fixture is opened here, so undo and redo are set up directly.
            UndoRedo.UndoRedo.UndoRedoInitialize(DocumentViewType.Stack, null, null);
            var leaf = new AggregateTreeListItem("[A.1]", "A1", "S1", "Materials", 100m, new AggregateTreeListItem[0]);
            var group = new AggregateTreeListItem("[A.2]", "A2", "S1", "Direct cost", 100m, new[] { leaf });
            var top = new AggregateTreeListItem("[A.3]", "A3", "S1", "Construction price", 100m, new[] { group });

            // Each level has one child, so every parent's total equals the leaf's new 150.
            leaf.ChangeAggregatePrice(150m);
            Assert.Equal(new[] { 150m, 150m }, new[] { group.AggregatePrice, top.AggregatePrice });
            // A single Undo puts both parent totals back to 100.
            UndoRedo.UndoRedo.Undo();
            Assert.Equal(new[] { 100m, 100m }, new[] { group.AggregatePrice, top.AggregatePrice });
        }
    }
}
