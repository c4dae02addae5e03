using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Types;
using System.Linq;
using Xunit;
using UR = Privizo.Core.UndoRedo.UndoRedo;

namespace Privizo.Core.Tests
{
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

            var id = UR.StartTransactionMode();
            manager.StackManager.SetClassificationToSummary(new ClassificationSummaryConditionsEntity(
                "第", "節", 0, false, ReWriteSummaryType.Numbering, "(", ")", 0, false, ReWriteSummaryType.Numbering));
            UR.ExitTransactionMode(id, AddUndoStackReasonType.MergeBetweenClassificationSummary, null);

            Assert.Equal(new[] { "第1節", "第2節", "第3節" }, new[] { first, numbered, last }.Select(x => x.Summary.Value).ToArray());
            UR.Undo();
            Assert.Equal(new[] { "", "第2節", "" }, new[] { first, numbered, last }.Select(x => x.Summary.Value).ToArray());
        }
    }
}
