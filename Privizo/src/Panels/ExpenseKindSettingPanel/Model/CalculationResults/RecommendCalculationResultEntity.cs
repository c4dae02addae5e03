/*
 * Holds the recommend flag for one condition, identified by expense kind code, condition code and
 * node. Values are set once in the constructor.
 */
namespace Privizo.Panels.ExpenseKindSettingPanel.Model.CalculationResults
{
    public class RecommendCalculationResultEntity
    {
        public string ExpenseKindCode { get; private set; }
        public string ConditionCode { get; private set; }
        public long Node { get; private set; }
        public bool Recommend { get; private set; }

        public RecommendCalculationResultEntity(string expenseKindCode, string conditionCode, long node, bool recommend)
        {
            ExpenseKindCode = expenseKindCode;
            ConditionCode = conditionCode;
            Node = node;
            Recommend = recommend;
        }
    }
}
