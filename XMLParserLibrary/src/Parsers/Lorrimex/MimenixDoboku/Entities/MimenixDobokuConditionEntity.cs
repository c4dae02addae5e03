/*
 * Holds one grid condition as four strings: code, name, the input value and the resulting value.
 * Values are stored exactly as passed to the constructor and can't be changed afterwards.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities
{
    /// <summary>
    /// 横浜市土木一式工事：条件用エンティティ
    /// </summary>
    class MimenixDobokuConditionEntity
    {
        /// <summary>
        /// 条件コード
        /// </summary>
        internal string ConditionCode { get; private set; }

        /// <summary>
        /// 条件名
        /// </summary>
        internal string ConditionName { get; private set; }

        /// <summary>
        /// 条件入力値
        /// </summary>
        internal string ConditionInputValue { get; private set; }

        /// <summary>
        /// 条件値
        /// </summary>
        internal string ConditionValue { get; private set; }

        /// <summary>
        /// All four parameters are strings, so the input value and the condition value can be
        /// swapped without a compile error.
        /// </summary>
        internal MimenixDobokuConditionEntity(
            string conditionCode,
            string conditionName,
            string conditionInputValue,
            string conditionValue
        )
        {
            this.ConditionCode = conditionCode;
            this.ConditionName = conditionName;
            this.ConditionInputValue = conditionInputValue;
            this.ConditionValue = conditionValue;
        }
    }
}
