/*
 * Immutable breakdown settings: a divide-level flag, direct and temporary divide levels, and the
 * list of per-category round settings. The list is stored by reference, so changes the caller
 * makes to it later show through RoundSettings.
 */
using System.Collections.Generic;
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 内訳
    /// </summary>
    public sealed class ClassificationEntity
    {
        public IsDivideLevelElement IsDivideLevel { get; }

        public DivideLevelElement DirectDivideLevel { get; }

        public DivideLevelElement TemporaryDivideLevel { get; }

        public List<ClassificationRoundSettingEntity> RoundSettings { get; }

        public ClassificationEntity(IsDivideLevelElement isDivideLevel, DivideLevelElement directDivideLevel, DivideLevelElement temporaryDivideLevel, List<ClassificationRoundSettingEntity> roundSettings)
        {
            IsDivideLevel = isDivideLevel;
            DirectDivideLevel = directDivideLevel;
            TemporaryDivideLevel = temporaryDivideLevel;
            RoundSettings = roundSettings;
        }
    }
}
