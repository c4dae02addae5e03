/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    public sealed class BasicUnitPriceToCorrectionDBEntity : BaseDBEntity
    {
        public string BasicUnitPriceCode { get; set; }
        public string CorrectionCode { get; set; }
        public short DefaultSetting { get; set; }
        public string DefaultSettingValue { get; set; }
        public short DefaultInvalidSetting { get; set; }
        public bool CharacteristicCorrectionFlg { get; set; }

        public void SetBasicUnitPriceToCorrectionDBEntityProperties(string basicUnitPriceCode, string correctionCode, short defaultSetting, string defaultSettingValue, short defaultInvalidSetting, bool characteristicCorrectionFlg)
        {
            this.BasicUnitPriceCode = basicUnitPriceCode;
            this.CorrectionCode = correctionCode;
            this.DefaultSetting = defaultSetting;
            this.DefaultSettingValue = defaultSettingValue;
            this.DefaultInvalidSetting = defaultInvalidSetting;
            this.CharacteristicCorrectionFlg = characteristicCorrectionFlg;
        }

        /// <summary>A copy of the row; every field is a value or a string, so the two stay apart.</summary>
        public BasicUnitPriceToCorrectionDBEntity ShallowCopy() => (BasicUnitPriceToCorrectionDBEntity)MemberwiseClone();
    }
}
