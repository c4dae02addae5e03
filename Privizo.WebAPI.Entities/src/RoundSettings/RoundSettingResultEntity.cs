/*
 * Returns round setting headers, their detail rows and the orderer-to-setting mappings together;
 * each list is null until it is assigned.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.RoundSettings
{
    public class RoundSettingResultEntity
    {
        public IList<RoundSettingEntity> RoundSettings { get; set; }

        public IList<RoundSettingDetailEntity> RoundSettingDetails { get; set; }

        public IList<OrdererToRoundSettingEntity> OrdererToRoundSettings { get; set; }
    }
}
