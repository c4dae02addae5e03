/*
 * A branch row's own copy of the shared rounding rules, each used instead of the estimate's when
 * its IsIndividual flag is set.
 */
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.RoundSetting;

namespace Privizo.Core.Interfaces.StackRoundSetting
{
    public interface ICommonBranchStackRoundSetting : ICommonBranchRoundSetting
    {
        IsIndividualRoundSettingElement IsIndividualRoundSettingTitleSundryExpenseRound { get; }
        IsIndividualRoundSettingElement IsIndividualRoundSettingTitleSundryExpenseRateRound { get; }
        IsIndividualRoundSettingElement IsIndividualRoundSettingDetailsUnitPrice { get; }
        IsIndividualRoundSettingElement IsIndividualRoundSettingDetailsPrice { get; }
        IsIndividualRoundSettingElement IsIndividualRoundSettingTitleUnitPrice { get; }
    }
}
