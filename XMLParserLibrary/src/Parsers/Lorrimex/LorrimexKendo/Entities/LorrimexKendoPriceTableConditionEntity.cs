/*
 * Holds one condition read from a price table page: its page number, code, name, input value and
 * condition value, all kept as given and set once by the internal constructor.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
    class LorrimexKendoPriceTableConditionEntity
    {
        internal LorrimexKendoPriceTableConditionEntity(int conditionPage, string conditionCode
           , string conditionName, string inputValue, string conditionValue) {
            ConditionPage = conditionPage;
            ConditionCode = conditionCode;
            ConditionName = conditionName;
            InputValue = inputValue;
            ConditionValue = conditionValue;
        }

        internal int ConditionPage { get; private set; }
        internal string ConditionCode { get; private set; }
        internal string ConditionName { get; private set; }
        internal string InputValue { get; private set; }
        internal string ConditionValue { get; private set; }
    }
}
