/*
 * Checks the stack tree of an opened estimate. Headings are added, reordered, moved under another
 * heading and removed through StackManager, with each change wrapped as one undo step. The static
 * UndoRedo then takes the tree back and forward. A second test runs the stack filter over headings
 * added to the same kind of tree. The undo history is process-wide state, so these tests share a
 * collection.
 */
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Types;
using System;
using System.Linq;
using Xunit;
using UR = Privizo.Core.UndoRedo.UndoRedo;

namespace Privizo.Core.Tests
{
    [Collection("CoreContext")]
    public class StackTreeTests
    {
        /// <summary>
        /// Everything done between start and exit becomes one undo step tagged with the reason; the
        /// id returned by start must be passed to exit.
        /// </summary>
        private static void Step(Action action, AddUndoStackReasonType reason)
        {
            var id = UR.StartTransactionMode();
            action();
            UR.ExitTransactionMode(id, reason, null);
        }

        [Fact]
        public void StackNodesAreAddedMovedAndRemovedWithUndoAndRedo()
        {
            var manager = ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            var stacks = manager.StackManager;
            var nodes = manager.Construction.StackNodes;
            var root = nodes.RootStackId;
            // Names of the root's direct children in tree order; the cast expects only headings
            // there.
            string[] Children() => nodes.GetChildStacks(root).Cast<ClassificationStackEntity>().Select(x => x.Name.Value).ToArray();
            ClassificationStackEntity Heading(string name)
            {
                // A heading with the estimate's classification round setting and no expense
                // aggregates.
                var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
                heading.Name.Value = name;
                return heading;
            }

            var a = Heading("A");
            var b = Heading("B");
            Step(() => stacks.Add(root, a), AddUndoStackReasonType.StackInsert);
            Step(() => stacks.Add(root, b), AddUndoStackReasonType.StackInsert);
            Assert.Equal(new[] { "A", "B" }, Children());

            // Undo takes back only the last step, the addition of B.
            UR.Undo();
            Assert.Equal(new[] { "A" }, Children());
            UR.Redo();
            Assert.Equal(new[] { "A", "B" }, Children());

            // B goes before A, under the same parent.
            Step(() => stacks.CommonProcessSameDepthMove(new[] { b.StackId }, a.StackId), AddUndoStackReasonType.Move);
            Assert.Equal(new[] { "B", "A" }, Children());
            // Each gives the reason of its step, which the client refreshes by.
            Assert.Equal(AddUndoStackReasonType.Move, UR.Undo());
            Assert.Equal(new[] { "A", "B" }, Children());
            Assert.Equal(AddUndoStackReasonType.Move, UR.Redo());
            Assert.Equal(new[] { "B", "A" }, Children());

            // A goes under B, as a drop onto another heading does it.
            Step(() => stacks.MoveWithInheriting(new[] { a.StackId }, null, b.StackId), AddUndoStackReasonType.Move);
            Assert.Equal(new[] { "B" }, Children());
            // The two ids are compared by Value.
            Assert.Equal(b.StackId.Value, nodes.GetParentStackId(a.StackId).Value);
            UR.Undo();
            // One undo step returns A to the root, in its place after B.
            Assert.Equal(new[] { "B", "A" }, Children());

            Step(() => stacks.Remove(a.StackId), AddUndoStackReasonType.StackRemove);
            Assert.Equal(new[] { "B" }, Children());
            UR.Undo();
            Assert.Equal(new[] { "B", "A" }, Children());
            UR.Redo();
            Assert.Equal(new[] { "B" }, Children());
        }

        [Fact]
        public void SearchFilterHitsEachStackOnceOnTheFirstChosenFieldHoldingTheTerm()
        {
            var manager = ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            var root = manager.Construction.StackNodes.RootStackId;
            ClassificationStackEntity Heading(string name, string memo)
            {
                var heading = new ClassificationStackEntity(manager.Construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
                heading.Name.Value = name;
                heading.Memo.Value = memo;
                // Added without a Step, so no undo step is recorded here.
                manager.StackManager.Add(root, heading);
                return heading;
            }
            var both = Heading("基礎工", "基礎の確認");
            var memoOnly = Heading("土工", "基礎の後");
            // This heading has no memo, and its name 舗装工 lacks the term.
            Heading("舗装工", null);

            var filter = new StackEntityFilter { FilterItems = { StackEntityFilterItem.Name, StackEntityFilterItem.Memo } };
            // The term is in both fields of the first heading and only in the memo of the second.
            var hits = filter.Execute(manager.Construction.StackNodes, "基礎").Result.ToArray();

            // Hits come in the order the headings were added, and the first heading appears only
            // once even though both of its fields match.
            Assert.Equal(new object[] { both, memoOnly }, hits.Select(x => x.Stack).ToArray());
            // Each hit names the first field, in FilterItems order, that holds the term.
            Assert.Equal(new[] { StackEntityFilterItem.Name, StackEntityFilterItem.Memo }, hits.Select(x => x.FilterItem).ToArray());
        }
    }
}
