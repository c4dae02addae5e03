/*
 * Holds one expense-grid condition as a title and value pair of strings, fixed by the constructor
 * and read-only outside it.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities
{
    internal class ExpenseGridConditionEntity
    {
        internal ExpenseGridConditionEntity(string conditionTitle,string conditionValue)
        {
            ConditionTitle = conditionTitle;
            ConditionValue = conditionValue;
        }
        internal string ConditionTitle { get; private set; }
        internal string ConditionValue { get; private set; }

    }
}
