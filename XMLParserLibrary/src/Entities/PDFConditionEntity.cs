/*
 * Describes one condition frame shown on a PDF: its code, its name, the value entered, and the
 * resulting condition value. It also has two flags: one suppresses the skip message when the
 * frame's simple check fails, and one marks a real-number input field. All values are filled once
 * in the constructor.
 */
namespace XMLParserLibrary.Entities
{
    /// <summary>
    /// PDFに表示されている条件枠情報Entity
    /// </summary>
    public class PDFConditionEntity
    {
        /// <summary>
        /// The empty-string initializers are always overwritten here, so a null argument yields a
        /// null property.
        /// </summary>
        public PDFConditionEntity(string conditionCode, string conditionName, string conditionInputValue, string conditionValue, bool isSkipMessage = false, bool isRealNumberInput = false)
        {
            ConditionCode = conditionCode;
            ConditionName = conditionName;
            ConditionInputValue = conditionInputValue;
            ConditionValue = conditionValue;
            IsSkipMessage = isSkipMessage;
            IsRealNumberInput = isRealNumberInput;
        }
        /// <summary>
        /// 条件枠コード
        /// </summary>
        public string ConditionCode { get; private set; } = string.Empty;
        /// <summary>
        /// 条件枠名称
        /// </summary>
        public string ConditionName { get; private set; } = string.Empty;
        /// <summary>
        /// 条件枠入力値
        /// </summary>
        public string ConditionInputValue { get; private set; } = string.Empty;
        /// <summary>
        /// 条件値
        /// </summary>
        public string ConditionValue { get; private set; } = string.Empty;
        /// <summary>
        /// スキップメッセージを表示しない
        /// </summary>
        /// <remarks>各条件枠のチェック記号を内部に付与している簡易チェックを通過しない場合に、条件登録を行わないようにする機能のため</remarks>
        public bool IsSkipMessage { get; private set; }
        /// <summary>
        /// 実数入力有
        /// </summary>
        /// <remarks>条件枠：請求単位数値シー実数入力欄</remarks>
        public bool IsRealNumberInput { get; private set; }

    }
}
