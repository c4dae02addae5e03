/*
 * The rounding rules shared by every branch kind: of its heading row and of its detail rows.
 */
using Privizo.Core.Entities;

namespace Privizo.Core.Interfaces.RoundSetting
{
    public interface ICommonBranchRoundSetting
    {
        PriceRoundSettingEntity TitleUnitPriceRoundSetting { get; }
        PriceRoundSettingEntity TitleSundryExpenseRoundRoundSetting { get; }
        PriceRoundSettingEntity TitleSundryExpenseRateRoundRoundSetting { get; }
        PriceRoundSettingEntity DetailsUnitPriceRoundSetting { get; }
        PriceRoundSettingEntity DetailsPriceRoundSetting { get; }
    }
}
