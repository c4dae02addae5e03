using System.Linq;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.RoundSetting;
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

        /// <summary>
        /// "砕石" at 1200 changed from 3 to 5 in the estimate, then the heading renamed in the report
        /// copy: undoing the quantity works the estimate's price out again as 3 at 1200.
        /// </summary>
        [Fact]
        public void UndoingAnEstimateEditAfterAReportEditRecalculatesTheEstimate()
        {
            var construction = Estimate.Open().Construction;
            App.InitReportConstruction();
            var heading = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().Single();
            var price = construction.StackNodes.Select(x => x.Stack).OfType<BasicUnitPriceStackEntity>().Single();
            price.SourceUnitPrice.Value = "1200";

            NodeValueModifier.ModifyQuantity(price.StackId, "3", "5", false);
            NodeValueModifier.ModifyName(heading.StackId, "土工", "舗装工", true);

            Assert.Equal(AddUndoStackReasonType.Quantity, UndoRedo.Undo());
            Assert.Equal("3600", price.Price.Value);
        }

        /// <summary>
        /// A unit price edited in the report copy on a yardstick whose conditions are linked to a
        /// second yardstick: the edited yardstick is specialised and leaves the link, so the
        /// report's second yardstick is released, and the estimate's link stays as it was.
        /// </summary>
        [Fact]
        public void AReportEditReleasesTheReportsConditionLink()
        {
            var manager = Estimate.Open();
            var construction = manager.Construction;
            construction.DynamicMasterData.CorrectionMasterData.Corrections = new Correction[0];
            var heading = construction.StackNodes.Select(x => x.Stack).OfType<ClassificationStackEntity>().Single();
            var first = new YardstickStackEntity(new YardstickRoundSettingEntity(), StackType.Yardstick);
            var second = new YardstickStackEntity(new YardstickRoundSettingEntity(), StackType.Yardstick);
            manager.StackManager.Add(heading.StackId, first);
            manager.StackManager.Add(heading.StackId, second);
            first.UpdateConditionLinkSource();
            second.SetConditionLinkSource(first);
            App.InitReportConstruction();

            NodeValueModifier.ModifyUnitPrice(first.StackId, first.UnitPrice.Value, "1100", true);

            var report = App.RpReportConstructionManager.Value.Construction;
            Assert.False(((PriceTableStackEntity)report.StackNodes.GetStack(second.StackId)).IsConditionLink());
            Assert.True(second.IsConditionLink());
        }
    }
}
