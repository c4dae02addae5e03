/*
 * Wraps the list of yardstick round-setting rows, kept by reference, so later caller changes show
 * through RoundSettings.
 */
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 歩掛
    /// </summary>
    public sealed class YardstickEntity
    {
        public List<YardstickRoundSettingEntity> RoundSettings { get; }

        public YardstickEntity(List<YardstickRoundSettingEntity> roundSettings)
        {
            RoundSettings = roundSettings;
        }
    }
}
