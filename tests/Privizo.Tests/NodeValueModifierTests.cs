using System.Linq;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Pages.Stack.Common;
using Privizo.Types;
using Xunit;

namespace Privizo.Tests
{
    public class NodeValueModifierTests
    {
        /// <summary>
        /// A row's name committed unchanged in the report copy, then renamed in the estimate: the
        /// rename is one undo step, and undoing it gives the old name back.
        /// </summary>
        [Fact]
        public void AnUnchangedReportEditLeavesTheNextEditUndoable()
        {
            var construction = Estimate.Open().Construction;
            var heading = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().Single();

            NodeValueModifier.ModifyName(heading.StackId, "土工", "土工", true);
            NodeValueModifier.ModifyName(heading.StackId, "土工", "舗装工", false);

            Assert.Equal(AddUndoStackReasonType.Name, UndoRedo.Undo());
            Assert.Equal("土工", heading.Name.Value);
        }
    }
}
