/*
 * Checks the expense calculation on a three-line constitution of direct cost, overheads and
 * construction price. Going forward, each line's price comes from its formula over earlier lines
 * by sequence ([1], [2]) and is then cut by its round formula. Going back, the inverse model
 * searches for direct costs whose forward result hits a planned price. Constitutions builds the
 * shared constitution with the direct cost formula as its only variable, and Line fills a database
 * row with the fields the calculation reads.
 */
using Privizo.Core.CalculationModels.InverseCalculation;
using Privizo.Core.Entities.Expenses;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace Privizo.Core.Tests
{
    public class ExpenseCalculationTests
    {
        // Direct cost, 20 % overheads rounded down to yen, construction price rounded down to 1000 yen.
        private static ExpenseKindConstitutionEntity[] Constitutions(string directCost) => new[]
        {
            Line(1, "直接工事費", ConstructionCostConstitutionType.Normal, directCost, "{0}"),
            Line(2, "諸経費", ConstructionCostConstitutionType.Others, "[1]*0.2", "{2:3:0}"),
            Line(3, "工事価格", ConstructionCostConstitutionType.ConstructionPrice, "[1]+[2]", "{2:3:-3}"),
        };

        private static ExpenseKindConstitutionEntity Line(short sequence, string name, ConstructionCostConstitutionType type, string formula, string roundFormula)
            => new ExpenseKindConstitutionEntity(new ExpenseKindConstitutionDBEntity
            {
                ExpenseKindCode = "E1", ConstitutionSequence = sequence, ExpenseKindItemCode = sequence.ToString(), ExpenseKindItemLevel = 1,
                ExpenseKindItemName = name, ConstructionCostConstitutionType = type, HiddenFormula = "", Formula = formula, RoundFormula = roundFormula,
                CommentFormula = "", CommentRoundFormula = "{0}", ConstructionPriceAdjustmentSequenceFormula = "", DisplayOrder = sequence,
            });

        [Fact]
        public void ExpenseItemsFollowTheConstitutionFormulas()
        {
            var items = ExpenseKindCalculationHelper.Execute(Constitutions("123456.5"), new Dictionary<string, string>(), false).ToArray();

            Assert.Equal(new[] { 123456.5m, 24691m, 148000m }, items.Select(x => x.Price).ToArray());
            Assert.Equal(ConstructionCostConstitutionType.ConstructionPrice, items[2].ConstructionCostConstitutionType);
        }

        [Fact]
        public void ARebatedLineRoundedUpTakesItsDifferenceFromTheFirstAdjustmentLine()
        {
            var materials = new ExpenseKindConstitutionEntity(new ExpenseKindConstitutionDBEntity
            {
                ExpenseKindCode = "E1", ConstitutionSequence = 1, ExpenseKindItemCode = "1", ExpenseKindItemLevel = 1,
                ExpenseKindItemName = "材料費", ConstructionCostConstitutionType = ConstructionCostConstitutionType.Normal, HiddenFormula = "", Formula = "1000", RoundFormula = "{0}",
                CommentFormula = "", CommentRoundFormula = "{0}", ConstructionPriceAdjustmentSequenceFormula = "1", DisplayOrder = 1,
            });
            // Overheads of 123.4 rounded up to 124 yen.
            var overheads = new ExpenseKindConstitutionEntity(Line(2, "諸経費", ConstructionCostConstitutionType.Others, "", "{0}"), "123.4", "{2:4:0}", false, false, false, true);
            var price = Line(3, "工事価格", ConstructionCostConstitutionType.ConstructionPrice, "[1]+[2]", "{0}");

            var items = ExpenseKindCalculationHelper.Execute(new[] { materials, overheads, price }, new Dictionary<string, string>(), false).ToArray();

            Assert.Equal(new[] { 999.4m, 124m, 1123.4m }, items.Select(x => x.Price).ToArray());
        }

        [Fact]
        public void InverseCalculationFindsTheDirectCostsThatGiveThePlannedPrice()
        {
            // The search starts from a direct cost of 0 with 120000 as target; Result blocks until
            // it ends.
            var results = new InverseCalculationModel().Execute(Constitutions("0"), new Dictionary<string, string>(), 120000m, CancellationToken.None).Result.ToArray();

            Assert.NotEmpty(results);
            foreach (var band in results)
            {
                foreach (var items in new[] { band.Lows, band.Highs })
                {
                    Assert.Equal(120000m, items.Single(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice).Price);
                }
                // First() is the direct cost line, sequence 1.
                var low = band.Lows.First().Price;
                var high = band.Highs.First().Price;
                // 100000 is the least direct cost that reaches 120000 (100000 + 20000); 99999
                // gives 99999 + 19999 = 119998, which is floored to 119000.
                Assert.InRange(low, 100000m, high);
                // 100833 still gives 100833 + 20166 = 120999, floored to 120000, while 100834
                // gives 121000, so 100834 caps the range.
                Assert.InRange(high, low, 100834m);
            }
        }
    }
}
