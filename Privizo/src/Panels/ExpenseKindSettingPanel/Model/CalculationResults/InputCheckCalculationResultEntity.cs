/*
 * Pairs an input-check string with one condition, identified by expense kind code, condition code
 * and node. All values are set only in the constructor.
 */
namespace Privizo.Panels.ExpenseKindSettingPanel.Model.CalculationResults
{
    public class InputCheckCalculationResultEntity
    {
        public string ExpenseKindCode { get; private set; }
        public string ConditionCode { get; private set; }
        public long Node { get; private set; }
        public string InputCheck { get; private set; }

        public InputCheckCalculationResultEntity(string expenseKindCode, string conditionCode, long node, string inputCheck)
        {
            ExpenseKindCode = expenseKindCode;
            ConditionCode = conditionCode;
            Node = node;
            InputCheck = inputCheck;
        }
    }
}
