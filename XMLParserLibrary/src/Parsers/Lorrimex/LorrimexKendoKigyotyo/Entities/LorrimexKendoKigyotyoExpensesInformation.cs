/*
 * A title and condition string pair, used as the item type of every sequence in the condition
 * record entity. Both strings are set in the constructor.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities
{
    internal class LorrimexKendoKigyotyoExpensesInformation
    {
        internal LorrimexKendoKigyotyoExpensesInformation(string conditionTitle, string condition)
        {
            ConditionTitle = conditionTitle;
            Condition = condition;
        }
        internal string ConditionTitle { get; private set; }
        internal string Condition { get; private set; }
    }
}
