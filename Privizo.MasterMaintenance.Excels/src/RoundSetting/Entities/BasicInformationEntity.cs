/*
 * Immutable basic-information record for a round setting, holding its code, name, advanced-setting
 * flag and remarks. Each is an element type that the constructor stores without validation and
 * exposes read-only.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 基本情報
    /// </summary>
    public sealed class BasicInformationEntity
    {
        public RoundSettingCodeElement RoundSettingCode { get; }

        public RoundSettingNameElement RoundSettingName { get; }

        public IsAdvancedSettingElement IsAdvancedSetting { get; }

        public RemarksElement Remarks { get; }

        public BasicInformationEntity(RoundSettingCodeElement roundSettingCode, RoundSettingNameElement roundSettingName, IsAdvancedSettingElement isAdvancedSetting, RemarksElement remarks)
        {
            RoundSettingCode = roundSettingCode;
            RoundSettingName = roundSettingName;
            IsAdvancedSetting = isAdvancedSetting;
            Remarks = remarks;
        }
    }
}
