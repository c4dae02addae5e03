/*
 * Header of one round setting, keyed by RoundSettingCode, with a name, remarks, an Int64 display
 * order and several switches. Most switches are Int32, but IsEnableMultiSundryExpenseRound is a
 * Boolean, and MinusRoundDirection is a separate Int32.
 */
using System;

namespace Privizo.WebAPI.Entities.RoundSettings
{
    public class RoundSettingEntity : CommonColumnEntity
    {
        public string RoundSettingCode { get; set; }

        public string RoundSettingName { get; set; }

        public Int32 IsAdvancedSetting { get; set; }

        public Int32 IsDivideLevel { get; set; }

        public Int32 IsAddUp1Yen { get; set; }

        public Int32 IsRateOnlyCalculation { get; set; }

        public Boolean IsEnableMultiSundryExpenseRound { get; set; }

        public Int32 MinusRoundDirection { get; set; }

        public string Remarks { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
