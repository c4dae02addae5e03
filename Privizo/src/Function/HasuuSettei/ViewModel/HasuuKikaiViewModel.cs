/*
 * Edits the machine-operation rounding rules for one price table. The base class handles the
 * branch-level rules, and this class adds four quantity rules: loss, wear cost, labour cost and
 * other. Each rule's position and type properties are tied together by a ReferenceQuantityGroup.
 * The entity is chosen once, by matching the node's DaikaType. SetValues loads it into the bound
 * properties, IsChanged compares them with it, and ReflectRoundSetting writes them into the entity
 * and then into matching machine-operation stack items.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Interfaces.RoundSetting;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.HasuuSettei.Model;
using System;
using System.Linq;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    internal class HasuuKikaiViewModel : HasuuBranchViewModelBase
    {
        public ReactiveProperty<int> RpMeisaiSuuryoLossMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuSuuryoMarumeType> RpMeisaiSuuryoLossMarumeRoundType { get; } = new ReactiveProperty<HasuuSuuryoMarumeType>();
        /// <summary>
        /// Pairs the two properties above, so loading, comparing and writing the loss rule all go
        /// through one object; the three groups below do the same for their own pairs.
        /// </summary>
        private ReferenceQuantityGroup DetailsQuantityLossReference { get; }

        public ReactiveProperty<int> RpMeisaiSuuryoWearCostMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuSuuryoMarumeType> RpMeisaiSuuryoWearCostMarumeRoundType { get; } = new ReactiveProperty<HasuuSuuryoMarumeType>();
        private ReferenceQuantityGroup DetailsQuantityWearCostReference { get; }

        public ReactiveProperty<int> RpMeisaiSuuryoLaborCostMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuSuuryoMarumeType> RpMeisaiSuuryoLaborCostMarumeRoundType { get; } = new ReactiveProperty<HasuuSuuryoMarumeType>();
        private ReferenceQuantityGroup DetailsQuantityLaborCostReference { get; }

        public ReactiveProperty<int> RpMeisaiSuuryoOtherMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuSuuryoMarumeType> RpMeisaiSuuryoOtherMarumeRoundType { get; } = new ReactiveProperty<HasuuSuuryoMarumeType>();
        private ReferenceQuantityGroup DetailsQuantityOtherReference { get; }

        /// <summary>
        /// GetRoundSetting is static because it runs in the base-constructor call, before this
        /// instance's members are set; its result is the entity handed to the base.
        /// </summary>
        public HasuuKikaiViewModel(HasuuBunruiNode node) : base(node, GetRoundSetting(node))
        {
            DetailsQuantityLossReference = new ReferenceQuantityGroup(RpMeisaiSuuryoLossMarumeRoundPosition, RpMeisaiSuuryoLossMarumeRoundType);
            DetailsQuantityWearCostReference = new ReferenceQuantityGroup(RpMeisaiSuuryoWearCostMarumeRoundPosition, RpMeisaiSuuryoWearCostMarumeRoundType);
            DetailsQuantityLaborCostReference = new ReferenceQuantityGroup(RpMeisaiSuuryoLaborCostMarumeRoundPosition, RpMeisaiSuuryoLaborCostMarumeRoundType);
            DetailsQuantityOtherReference = new ReferenceQuantityGroup(RpMeisaiSuuryoOtherMarumeRoundPosition, RpMeisaiSuuryoOtherMarumeRoundType);
            // Runs only after all four groups are assigned, because SetValues calls into each of
            // them.
            SetValues();
        }

        private static ICommonBranchRoundSetting GetRoundSetting(HasuuBunruiNode node)
        {
            // Takes the first machine-operation setting whose PriceTableType equals the node's
            // DaikaType; if none matches, it throws instead of passing null to the base.
            return App.RpConstructionManager.Value.Construction.RoundSetting.MachineOperations.FirstOrDefault(x => x.PriceTableType == node.DaikaType) ?? throw new Exception("機械運転端数設定取得不可");
        }

        /// <summary>
        /// Evaluated on every access: it casts the base's RoundSettings and throws
        /// InvalidCastException if that is not a MachineOperationRoundSettingEntity, so every
        /// member below fails at once on a wrong entity type.
        /// </summary>
        private MachineOperationRoundSettingEntity MachineOperationRoundSetting => RoundSettings as MachineOperationRoundSettingEntity ?? throw new InvalidCastException();

        protected override void SetValues()
        {
            base.SetValues();

            DetailsQuantityLossReference.SetValues(MachineOperationRoundSetting.DetailsQuantityLossRoundSetting);
            DetailsQuantityWearCostReference.SetValues(MachineOperationRoundSetting.DetailsQuantityWearCostRoundSetting);
            DetailsQuantityLaborCostReference.SetValues(MachineOperationRoundSetting.DetailsQuantityLaborCostRoundSetting);
            DetailsQuantityOtherReference.SetValues(MachineOperationRoundSetting.DetailsQuantityOtherRoundSetting);
        }

        public override void ReflectRoundSetting()
        {
            // Writes the screen's values into the stored entity first, then pushes them to
            // existing items.
            ReflectBranchRoundSetting();

            DetailsQuantityLossReference.ReflectQuantityRoundSetting(MachineOperationRoundSetting.DetailsQuantityLossRoundSetting);
            DetailsQuantityWearCostReference.ReflectQuantityRoundSetting(MachineOperationRoundSetting.DetailsQuantityWearCostRoundSetting);
            DetailsQuantityLaborCostReference.ReflectQuantityRoundSetting(MachineOperationRoundSetting.DetailsQuantityLaborCostRoundSetting);
            DetailsQuantityOtherReference.ReflectQuantityRoundSetting(MachineOperationRoundSetting.DetailsQuantityOtherRoundSetting);

            // Only stack items whose PriceTableType matches this node's DaikaType are visited;
            // items under another price table are not changed by this screen.
            ReflectValues<IMachineOperationStackCore>(stack => stack.PriceTableType.Value == HasuuBunruiNode.DaikaType, stack =>
            {
                var stackRoundSetting = stack.RoundSetting;

                ReflectBranchStackRoundSetting(stackRoundSetting);

                // ReflectBranchStackRoundSetting is called for every matching item, but the four
                // quantity rules are copied only when IsIndividualRoundSettingDetailsQuantity is
                // false, so an item flagged true keeps its own quantity rounding.
                if (!stackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value)
                {
                    DetailsQuantityLossReference.ReflectQuantityRoundSetting(stackRoundSetting.DetailsQuantityLossRoundSetting);
                    DetailsQuantityWearCostReference.ReflectQuantityRoundSetting(stackRoundSetting.DetailsQuantityWearCostRoundSetting);
                    DetailsQuantityLaborCostReference.ReflectQuantityRoundSetting(stackRoundSetting.DetailsQuantityLaborCostRoundSetting);
                    DetailsQuantityOtherReference.ReflectQuantityRoundSetting(stackRoundSetting.DetailsQuantityOtherRoundSetting);
                }
            });
        }

        public override bool IsChanged()
        {
            // Short-circuits: the base's branch fields are checked first, and the first group that
            // differs ends the comparison.
            return base.IsChanged()
                || DetailsQuantityLossReference.IsChanged(MachineOperationRoundSetting.DetailsQuantityLossRoundSetting)
                || DetailsQuantityWearCostReference.IsChanged(MachineOperationRoundSetting.DetailsQuantityWearCostRoundSetting)
                || DetailsQuantityLaborCostReference.IsChanged(MachineOperationRoundSetting.DetailsQuantityLaborCostRoundSetting)
                || DetailsQuantityOtherReference.IsChanged(MachineOperationRoundSetting.DetailsQuantityOtherRoundSetting);
        }
    }
}
