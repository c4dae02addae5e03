/*
 * Carries the five values that together identify one expense kind: year, month, revision, category
 * code and kind code. LearningManager passes it to every LearningDBUtility call to pick that
 * kind's stored settings; the values are set only in the constructor and are not checked for null.
 */
namespace Privizo.Panels.ExpenseKindSettingPanel.Entities
{
    public class ExpenseKindKeyEntity
    {
        public string ExpenseKindYear { get; private set; }
        public string ExpenseKindMonth { get; private set; }
        public short ExpenseKindRevision { get; private set; }
        public string ExpenseKindCategoryCode { get; private set; }
        public string ExpenseKindCode { get; private set; }

        public ExpenseKindKeyEntity(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            ExpenseKindYear = expenseKindYear;
            ExpenseKindMonth = expenseKindMonth;
            ExpenseKindRevision = expenseKindRevision;
            ExpenseKindCategoryCode = expenseKindCategoryCode;
            ExpenseKindCode = expenseKindCode;
        }
    }
}
