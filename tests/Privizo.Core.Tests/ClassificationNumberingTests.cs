/*
 * Checks two renumbering passes of the stack manager on a fixture construction. One numbers the
 * summaries of headings and is undone as one transaction. The other makes sundry expense numbers
 * unique under one heading, in the main tree or in the floated tree.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System.Linq;
using Xunit;
using UR = Privizo.Core.UndoRedo.UndoRedo;

namespace Privizo.Core.Tests
{
    /// <summary>
    /// Tests in the same collection do not run in parallel. That matters here because Open replaces
    /// the shared core context and the undo history.
    /// </summary>
    [Collection("CoreContext")]
    public class ClassificationNumberingTests
    {
        [Fact]
        public void HeadingsWithoutSummaryAreNumberedPastTheNumbersInUseAndTheNumberingIsUndone()
        {
            var manager = ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            var root = manager.Construction.StackNodes.RootStackId;
            ClassificationStackEntity Heading(string summary)
            {
                var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
                heading.Summary.Value = summary;
                // The parent is named by its id, as a screen hands it on.
                manager.StackManager.Add(new StackIdElement(root.Value), heading);
                return heading;
            }
            var first = Heading("");
            var numbered = Heading("第2節");
            var last = Heading("");

            // Starting a transaction before the change and closing it after makes the whole
            // numbering one undo step, so a single Undo restores every summary.
            var id = UR.StartTransactionMode();
            manager.StackManager.SetClassificationToSummary(new ClassificationSummaryConditionsEntity(
                "第", "節", 0, false, ReWriteSummaryType.Numbering, "(", ")", 0, false, ReWriteSummaryType.Numbering));
            UR.ExitTransactionMode(id, AddUndoStackReasonType.MergeBetweenClassificationSummary, null);

            // The blank summaries take the numbers 1 and 3, because 2 is already used by the
            // middle heading, which keeps its text.
            Assert.Equal(new[] { "第1節", "第2節", "第3節" }, new[] { first, numbered, last }.Select(x => x.Summary.Value).ToArray());
            UR.Undo();
            Assert.Equal(new[] { "", "第2節", "" }, new[] { first, numbered, last }.Select(x => x.Summary.Value).ToArray());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ASundryExpenseNumberUsedTwiceUnderOneHeadingIsRenumberedWithItsTargets(bool isFloatStack)
        {
            var manager = ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            void Add(StackIdElement parent, IBaseStack stack)
            {
                // isFloatStack chooses which tree's add is used, so the pass is checked in each
                // tree.
                if (isFloatStack) manager.StackManager.AddPDFFloatedStackNodes(parent, stack); else manager.StackManager.Add(parent, stack);
            }
            var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
            Add((isFloatStack ? manager.Construction.PDFFloatedStackNodes : manager.Construction.StackNodes).RootStackId, heading);
            var gravel = new BasicUnitPriceStackEntity(BasicUnitPriceType.Material);
            // Target index 1 ties gravel to the sundry expense numbered 1.
            gravel.IsSundryExpenseTargets[1].Value = true;
            Add(heading.StackId, gravel);
            SundryExpenseStackEntity Sundry()
            {
                // Both lines carry the mark 1, as lines read from a document may.
                var sundry = new SundryExpenseStackEntity();
                sundry.SundryExpenseNumber.Value = 1;
                Add(heading.StackId, sundry);
                return sundry;
            }
            var first = Sundry();
            var second = Sundry();

            // The second of the duplicate 1s becomes 2. Gravel, a target of 1, becomes a target of
            // 2 as well, so the new number still covers it.
            manager.StackManager.ResolveSundryExpenseNumbers();

            Assert.Equal(new[] { 1, 2 }, new[] { first.SundryExpenseNumber.Value, second.SundryExpenseNumber.Value });
            Assert.True(gravel.IsSundryExpenseTargets[2].Value);
        }
    }
}
