/*
 * Holds one row of the PDF条件 sheet as three strings exactly as read: the condition code, the
 * condition item code and the title regex text, including values the loader flagged.
 */
namespace Privizo.MasterMaintenance.Excels.PDFCondition.Entities
{
    /// <summary>
    /// PDF条件（条件枠のタイトルと条件の対応）
    /// </summary>
    public sealed class PDFConditionDetailEntity
    {
        public string ConditionCode { get; }

        public string ConditionItemCode { get; }

        public string ConditionTitleRegex { get; }

        public PDFConditionDetailEntity(string conditionCode, string conditionItemCode, string conditionTitleRegex)
        {
            ConditionCode = conditionCode;
            ConditionItemCode = conditionItemCode;
            ConditionTitleRegex = conditionTitleRegex;
        }
    }
}
