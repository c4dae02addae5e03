/*
 * Link row from one basic unit price to a correction code. It holds a default setting, a default
 * value as a string and a default invalid setting, and derives from BaseDBEntity.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public sealed class BasicUnitPriceToCorrectionDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public string CorrectionCode { get; set; }
        /// <summary>
        /// Both settings are shorts rather than bools, so values other than 0 and 1 can be stored.
        /// </summary>
        public short DefaultSetting { get; set; }
        public string DefaultSettingValue { get; set; }
        public short DefaultInvalidSetting { get; set; }
    }
}
