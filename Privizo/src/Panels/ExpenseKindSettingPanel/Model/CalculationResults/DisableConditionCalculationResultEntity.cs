/*
 * Records which condition item is made unavailable and how, as a DisableConditionType enum value.
 */
using Privizo.Panels.ExpenseKindSettingPanel.Types;

namespace Privizo.Panels.ExpenseKindSettingPanel.Model.CalculationResults
{
    public class DisableConditionCalculationResultEntity
    {
        /// <summary>
        /// Get-only properties, so a result cannot change after construction.
        /// </summary>
        public string DisableConditionCode { get; }
        public string DisableConditionItemCode { get; }
        public DisableConditionType.Types DisableCondtionType { get; }

        public DisableConditionCalculationResultEntity(
            string disableConditionCode,
            string disableConditionItemCode,
            DisableConditionType.Types type)
        {
            DisableConditionCode = disableConditionCode;
            DisableConditionItemCode = disableConditionItemCode;
            DisableCondtionType = type;
        }
    }
}
