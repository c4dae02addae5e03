/*
 * Checks that a CorrectionExtraction built from a parent's correction choice copies that choice
 * onto a child and marks the child as fixed by the parent. It also checks that the call reports
 * whether anything changed and that the copy is undone in one step.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Correction;
using Privizo.Core.Inheritences;
using Privizo.Types;
using Xunit;
using UR = Privizo.Core.UndoRedo.UndoRedo;

namespace Privizo.Core.Tests
{
    [Collection("CoreContext")]
    public class CorrectionExtractionTests
    {
        [Fact]
        public void AChoiceMadeAboveIsHandedDownFixedByTheParentAndUndone()
        {
            // Open is called only for the undo history and the core context; the manager it
            // returns is not used.
            ConstructionFixture.Open(ConstructionFixture.NewConstruction());
            // Each selection starts unselected, with value 1, sequence 1 and not fixed by a
            // parent.
            CorrectionSelectionEntity Selection() => new CorrectionSelectionEntity(new IsSelectedElement(false), new CorrectionCodeElement("CR1"),
                new CorrectionTargetElement(CorrectionTargetType.UnitPrice), new CorrectionValueElement(1), new IsFixedElement(false), new IsFixedElement(false),
                new IsInvalidCorrectionElement(false), new ReadOnlyElement<CorrectionOriginType>(CorrectionOriginType.Normal), new SelectionSequenceElement(1), null);
            var parent = Selection();
            var child = Selection();
            parent.IsSelected.Value = true;
            parent.CorrectionValue.Value = 1.2m;
            parent.SelectionSequence.Value = 2;

            var handedDown = new CorrectionExtraction(parent);
            Assert.True(handedDown.AffectToCorrection(child, true));
            Assert.Equal((true, 1.2m, (short)2, true), (child.IsSelected.Value, child.CorrectionValue.Value, child.SelectionSequence.Value, child.IsFixedByParent.Value));
            // The child already matches, so a second pass changes nothing and returns false.
            Assert.False(handedDown.AffectToCorrection(child, true));

            // A single Undo reverts all four values.
            UR.Undo();
            Assert.Equal((false, 1m, (short)1, false), (child.IsSelected.Value, child.CorrectionValue.Value, child.SelectionSequence.Value, child.IsFixedByParent.Value));
        }
    }
}
