/*
 * Wraps the list of construction-package round-setting rows; the list is kept by reference, so
 * later changes by the caller show through RoundSettings.
 */
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 施工パッケージ
    /// </summary>
    public sealed class ConstructionPackageEntity
    {
        public List<ConstructionPackageRoundSettingEntity> RoundSettings { get; }

        public ConstructionPackageEntity(List<ConstructionPackageRoundSettingEntity> roundSettings)
        {
            RoundSettings = roundSettings;
        }
    }
}
