/*
 * Carries one disabling rule for expense conditions: a formula text plus the condition code and
 * item value code it targets, all set by the constructor and settable afterwards.
 */
namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 経費区分条件の指定非活性条件
    /// </summary>
    public sealed class ExpenseKindConditionDisableConditionEntity
    {
        /// <summary>
        /// 非活性にする条件の式
        /// </summary>
        public string DisableConditionFormula { get; set; }

        /// <summary>
        /// 非活性の対象となる経費区分条件コード
        /// </summary>
        public string DisableConditionCode { get; set; }

        /// <summary>
        /// 非活性の対象となる経費区分条件項目値コード
        /// </summary>
        public string DisableConditionItemCode { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="disableConditionFormula">非活性にする条件の式</param>
        /// <param name="disableConditionCode">非活性の対象となる経費区分条件コード</param>
        /// <param name="disableConditionItemCode">非活性の対象となる経費区分条件項目値コード</param>
        public ExpenseKindConditionDisableConditionEntity(string disableConditionFormula, string disableConditionCode, string disableConditionItemCode)
        {
            // Values are stored as given, without checks, so null or empty codes are kept as they
            // are.
            DisableConditionFormula = disableConditionFormula;
            DisableConditionCode = disableConditionCode;
            DisableConditionItemCode = disableConditionItemCode;
        }
    }
}
