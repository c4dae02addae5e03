/*
 * Ties a default input value to one condition, identified by expense kind code, condition code and
 * node. All values are set once in the constructor and keep private setters.
 */
namespace Privizo.Panels.ExpenseKindSettingPanel.Model.CalculationResults
{
    public class DefaultInputValueCalculationResultEntity
    {
        public string ExpenseKindCode { get; private set; }
        public string ConditionCode { get; private set; }
        public long Node { get; private set; }
        public string DefaultInputValue { get; private set; }

        public DefaultInputValueCalculationResultEntity(string expenseKindCode, string conditionCode, long node, string defaultInputValue)
        {
            ExpenseKindCode = expenseKindCode;
            ConditionCode = conditionCode;
            Node = node;
            DefaultInputValue = defaultInputValue;
        }
    }
}
