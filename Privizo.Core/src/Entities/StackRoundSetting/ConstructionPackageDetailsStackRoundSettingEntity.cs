/*
 * A construction package row's own copy of one constitution item's rounding rule; it is used in
 * place of the estimate's rule when IsIndividualRoundSetting is set.
 */
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.RoundSetting;

namespace Privizo.Core.Entities.StackRoundSetting
{
    /// <summary>
    /// One constitution item's rounding rule held by a construction package row. The key, the rule
    /// and the flag are read-only references, so a row changes its rule either by building a new
    /// entity or by changing the PriceRoundSettingEntity object it holds.
    /// </summary>
    public class ConstructionPackageDetailsStackRoundSettingEntity : ICloneable<ConstructionPackageDetailsStackRoundSettingEntity>
    {
        public ConstitutionItemKeyElement ConstitutionItemKey { get; }
        public PriceRoundSettingEntity ConstitutionItemRoundSetting { get; }
        public IsIndividualRoundSettingElement IsIndividualRoundSetting { get; }

        [Newtonsoft.Json.JsonConstructor]
        private ConstructionPackageDetailsStackRoundSettingEntity(ConstitutionItemKeyElement constitutionItemKey, PriceRoundSettingEntity constitutionItemRoundSetting, IsIndividualRoundSettingElement isIndividualRoundSetting)
        {
            ConstitutionItemKey = constitutionItemKey;
            ConstitutionItemRoundSetting = constitutionItemRoundSetting;
            // Data without the flag reads as not individual, so the row follows the estimate's
            // rule until the flag is set.
            IsIndividualRoundSetting = isIndividualRoundSetting ?? new IsIndividualRoundSettingElement(false);
        }

        /// <summary>
        /// Starts a row's copy from the estimate's construction package rule. The key is rebuilt
        /// from its value, the rule goes through its Clone, and the flag starts false.
        /// </summary>
        public ConstructionPackageDetailsStackRoundSettingEntity(ConstructionPackageRoundSettingEntity roundSetting)
            : this(new ConstitutionItemKeyElement(roundSetting.ConstitutionItemKey.Value), roundSetting.ConstitutionItemRoundSetting.Clone(), new IsIndividualRoundSettingElement(false))
        {
        }

        /// <summary>
        /// Unlike the constructor above, the copy keeps the current flag value. The key and the
        /// flag are new element objects built from the values.
        /// </summary>
        public ConstructionPackageDetailsStackRoundSettingEntity Clone() => new ConstructionPackageDetailsStackRoundSettingEntity(
            new ConstitutionItemKeyElement(ConstitutionItemKey.Value), ConstitutionItemRoundSetting.Clone(), new IsIndividualRoundSettingElement(IsIndividualRoundSetting.Value));
    }
}
