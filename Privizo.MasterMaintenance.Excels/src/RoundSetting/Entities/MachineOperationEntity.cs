/*
 * Wraps the list of machine-operation rate-table round-setting rows, kept by reference, so caller
 * changes show through RoundSettings.
 */
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 機械運転単価表
    /// </summary>
    public sealed class MachineOperationEntity
    {
        public List<MachineOperationRoundSettingEntity> RoundSettings { get; }

        public MachineOperationEntity(List<MachineOperationRoundSettingEntity> roundSettings)
        {
            RoundSettings = roundSettings;
        }
    }
}
