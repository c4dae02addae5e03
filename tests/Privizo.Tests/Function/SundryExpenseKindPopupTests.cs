using System.Linq;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.SundryExpenseKind.ViewModel;
using Privizo.Types;
using Xunit;

namespace Privizo.Tests.Function
{
    public class SundryExpenseKindPopupTests
    {
        /// <summary>
        /// The popup opened and closed without a change on a yardstick's adjustment row, which
        /// counts in the yardstick's sundry expense but has no choices of its own, leaves the
        /// yardstick as it is and adds no undo step.
        /// </summary>
        [Fact]
        public void AnUnchangedPopupLeavesTheYardstickAndTheHistory()
        {
            var manager = Estimate.Open();
            var construction = manager.Construction;
            construction.DynamicMasterData.CorrectionMasterData.Corrections = new Correction[0];
            var heading = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().Single();
            var yardstick = new YardstickStackEntity(new YardstickRoundSettingEntity(), StackType.Yardstick);
            manager.StackManager.Add(heading.StackId, yardstick);
            manager.StackManager.Add(yardstick.StackId, new SundryExpenseStackEntity());
            var row = new AdjustmentPriceStackEntity();
            row.IsSundryExpenseTarget1.Value = true;
            manager.StackManager.Add(yardstick.StackId, row);
            construction.RpSelectedStackId.Value = row.StackId;
            var steps = UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacks.Count;

            new SundryExpenseKindPopupViewModel().OnClosing();

            Assert.Same(yardstick, construction.StackNodes.GetStack(construction.StackNodes.GetParentStackId(row.StackId)));
            Assert.Equal(steps, UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacks.Count);
        }
    }
}
