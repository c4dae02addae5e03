/*
 * Checks copy, paste and cut-and-paste of a heading branch through the CopyManager on the
 * fixture's main tree.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using System.Linq;
using Xunit;

namespace Privizo.Core.Tests
{
    [Collection("CoreContext")]
    public class CopyPasteTests
    {
        [Fact]
        public void ACopiedBranchIsPastedWithItsRowsAndACutOneIsNotPastedIntoItself()
        {
            var manager = ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            var nodes = manager.Construction.StackNodes;
            ClassificationStackEntity Heading(StackIdElement parent, string name)
            {
                var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
                heading.Name.Value = name;
                manager.StackManager.Add(parent, heading);
                return heading;
            }
            var earthwork = Heading(nodes.RootStackId, "土工");
            var excavation = Heading(earthwork.StackId, "掘削");
            var paving = Heading(nodes.RootStackId, "舗装");

            // Copying 土工 takes its child 掘削 along. Paste returns the pasted rows, and one copied
            // row gives one.
            manager.CopyManager.Copy(new[] { earthwork.StackId });
            var pasted = manager.CopyManager.Paste(paving.StackId).Single();

            var copy = (ClassificationStackEntity)pasted.Stack;
            // The copy gets a new id, keeps its name and has a copy of 掘削 as its only child.
            Assert.NotEqual(earthwork.StackId.Value, copy.StackId.Value);
            Assert.Equal("土工", copy.Name.Value);
            Assert.Equal(new[] { "掘削" }, nodes.GetChildStacks(copy.StackId).Cast<ClassificationStackEntity>().Select(x => x.Name.Value).ToArray());

            // Cutting 土工 and pasting it under its own row 掘削 (named by its id) is refused.
            manager.CopyManager.Cut(new[] { earthwork.StackId });
            // Paste returns nothing and the cut row stays under the root, so a refused paste
            // leaves the tree unchanged.
            Assert.Empty(manager.CopyManager.Paste(new StackIdElement(excavation.StackId.Value)));
            Assert.Equal(nodes.RootStackId.Value, nodes.GetParentStackId(earthwork.StackId).Value);
        }
    }
}
