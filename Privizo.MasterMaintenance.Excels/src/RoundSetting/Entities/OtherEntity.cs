/*
 * Immutable holder for the remaining settings: the IsAddUp1Yen, IsRateOnlyCalculation and
 * IsEnableMultiSundryExpenseRound flags plus MinusRoundDirection. Each element is stored as passed
 * and exposed read-only; nothing here interprets or validates them.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// その他
    /// </summary>
    public sealed class OtherEntity
    {
        public IsAddUp1YenElement IsAddUp1Yen { get; }

        public IsRateOnlyCalculationElement IsRateOnlyCalculation { get; }

        public IsEnableMultiSundryExpenseRoundElement IsEnableMultiSundryExpenseRound { get; }

        public MinusRoundDirectionElement MinusRoundDirection { get; }

        public OtherEntity(IsAddUp1YenElement isAddUp1Yen, IsRateOnlyCalculationElement isRateOnlyCalculation, IsEnableMultiSundryExpenseRoundElement isEnableMultiSundryExpenseRound, MinusRoundDirectionElement minusRoundDirection)
        {
            IsAddUp1Yen = isAddUp1Yen;
            IsRateOnlyCalculation = isRateOnlyCalculation;
            IsEnableMultiSundryExpenseRound = isEnableMultiSundryExpenseRound;
            MinusRoundDirection = minusRoundDirection;
        }
    }
}
