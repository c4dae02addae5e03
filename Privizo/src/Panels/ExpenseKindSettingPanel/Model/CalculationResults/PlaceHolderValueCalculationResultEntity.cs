/*
 * Pairs a placeholder string with one condition, identified by expense kind code, condition code
 * and node. Values are fixed by the constructor through private setters.
 */
namespace Privizo.Panels.ExpenseKindSettingPanel.Model.CalculationResults
{
    public class PlaceHolderValueCalculationResultEntity
    {
        public string ExpenseKindCode { get; private set; }
        public string ConditionCode { get; private set; }
        public long Node { get; private set; }
        public string PlaceHolderValue { get; private set; }

        public PlaceHolderValueCalculationResultEntity(string expenseKindCode, string conditionCode, long node, string placeHolderValue)
        {
            ExpenseKindCode = expenseKindCode;
            ConditionCode = conditionCode;
            Node = node;
            PlaceHolderValue = placeHolderValue;
        }
    }
}
