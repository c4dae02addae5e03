/*
 * Rounding rule of one constitution item of the construction packages, from the round setting master.
 */
using Privizo.Core.Elements;

namespace Privizo.Core.Entities.RoundSetting
{
    /// <summary>
    /// Pairs one constitution item key with its rounding rule; either may be null.
    /// </summary>
    public class ConstructionPackageRoundSettingEntity : Privizo.Common.ICloneable<ConstructionPackageRoundSettingEntity>
    {
        public ConstitutionItemKeyElement ConstitutionItemKey { get; }
        public PriceRoundSettingEntity ConstitutionItemRoundSetting { get; }

        /// <summary>
        /// Newtonsoft.Json fills the get-only properties through this constructor.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ConstructionPackageRoundSettingEntity(ConstitutionItemKeyElement constitutionItemKey, PriceRoundSettingEntity constitutionItemRoundSetting)
        {
            ConstitutionItemKey = constitutionItemKey;
            ConstitutionItemRoundSetting = constitutionItemRoundSetting;
        }

        /// <summary>
        /// Makes a deep copy: the key is rebuilt from its Value and the rule is cloned, so changing
        /// the copy's rule through SetValues leaves the source alone. A null key or rule stays
        /// null.
        /// </summary>
        public ConstructionPackageRoundSettingEntity Clone() => new ConstructionPackageRoundSettingEntity(
            ConstitutionItemKey == null ? null : new ConstitutionItemKeyElement(ConstitutionItemKey.Value), ConstitutionItemRoundSetting?.Clone());
    }
}
