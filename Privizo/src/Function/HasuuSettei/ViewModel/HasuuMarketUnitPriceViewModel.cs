/*
 * Edits the market-unit-price rounding rules. The unit price rule goes through a
 * ReferencePriceGroup of eight bound properties, and the coefficient rule through a
 * ReferenceQuantityGroup. The constructor builds both groups and then loads them with SetValues.
 * IsChanged compares them with the stored entity, and ReflectRoundSetting writes them back into
 * that entity only, without visiting any estimate items.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.HasuuSettei.Model;
using System;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    internal class HasuuMarketUnitPriceViewModel : HasuuSetteiChildViewModelBase
    {
        /// <summary>
        /// Read anew from Core.CoreContext's construction on each access; it throws when
        /// MarketUnitPrice is null, so every method below fails rather than working on a missing
        /// entity.
        /// </summary>
        private MarketUnitPriceRoundSettingEntity RoundSetting => Core.CoreContext.Construction.RoundSetting.MarketUnitPrice ?? throw new Exception("市場単価端数設定取得不可");

        protected ReferencePriceGroup DetailsUnitPriceReference { get; }
        public ReactiveProperty<bool> RpIsMeisaiTankaEnableEndome { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<HasuuEndomeType> RpMeisaiTankaEndomeRoundPosition { get; } = new ReactiveProperty<HasuuEndomeType>();
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaEndomeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        public ReactiveProperty<bool> RpIsMeisaiTankaEnableYuukouketa { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<int> RpMeisaiTankaYuukouketaRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaYuukouketaRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();
        public ReactiveProperty<int> RpMeisaiTankaMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuMarumeType> RpMeisaiTankaMarumeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        protected ReferenceQuantityGroup DetailsCoefficientReference { get; }
        public ReactiveProperty<int> RpCoefficientRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuSuuryoMarumeType> RpCoefficientRoundType { get; } = new ReactiveProperty<HasuuSuuryoMarumeType>();

        public HasuuMarketUnitPriceViewModel(HasuuBunruiNode node)
            : base(node)
        {
            // The arguments follow the property order above: enable flag, position and type for
            // Endome, the same three for Yuukouketa, then position and type for Marume.
            DetailsUnitPriceReference = new ReferencePriceGroup(RpIsMeisaiTankaEnableEndome, RpMeisaiTankaEndomeRoundPosition, RpMeisaiTankaEndomeRoundType, RpIsMeisaiTankaEnableYuukouketa, RpMeisaiTankaYuukouketaRoundPosition, RpMeisaiTankaYuukouketaRoundType, RpMeisaiTankaMarumeRoundPosition, RpMeisaiTankaMarumeRoundType);
            DetailsCoefficientReference = new ReferenceQuantityGroup(RpCoefficientRoundPosition, RpCoefficientRoundType);
            SetValues();
        }

        /// <summary>
        /// Does not call a base SetValues; only the two groups are loaded here.
        /// </summary>
        protected override void SetValues()
        {
            DetailsUnitPriceReference.SetValues(RoundSetting.UnitPriceRoundSetting);
            DetailsCoefficientReference.SetValues(RoundSetting.CoefficientRoundSetting);
        }

        public override void ReflectRoundSetting()
        {
            // Writes into the stored entity only; unlike the machine-operation screen, this method
            // updates no stack items.
            DetailsUnitPriceReference.ReflectPriceRoundSetting(RoundSetting.UnitPriceRoundSetting);
            DetailsCoefficientReference.ReflectQuantityRoundSetting(RoundSetting.CoefficientRoundSetting);
        }

        public override bool IsChanged()
        {
            // True as soon as either group differs from the stored rule; the coefficient is not
            // compared when the unit price already differs.
            return DetailsUnitPriceReference.IsChanged(RoundSetting.UnitPriceRoundSetting)
                || DetailsCoefficientReference.IsChanged(RoundSetting.CoefficientRoundSetting);
        }
    }
}
