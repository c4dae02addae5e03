/*
 * Records one disable-condition result: the condition code, the condition item it applies to, and
 * its DisableConditionType.Types value. The properties are get-only, so the constructor is the
 * only place they are set, and the object cannot change afterwards.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults
{
    /// <summary>
    /// 入力不可条件計算結果エンティティー
    /// </summary>
    public class DisableConditionCalculationResultEntity
    {
        /// <summary>
        /// 入力不可条件コード
        /// </summary>
        public string DisableConditionCode { get; }
        /// <summary>
        /// 入力不可条件項目コード
        /// </summary>
        public string DisableConditionItemCode { get; }
        /// <summary>
        /// 入力不可条件タイプ
        /// </summary>
        public DisableConditionType.Types DisableCondtionType { get; }

        /// <summary>
        /// 初期化する
        /// </summary>
        public DisableConditionCalculationResultEntity(string disableConditionCode, string disableConditionItemCode, DisableConditionType.Types type)
        {
            // Values are kept as passed, with no null checks; the type argument goes into the
            // property spelled DisableCondtionType.
            DisableConditionCode = disableConditionCode;
            DisableConditionItemCode = disableConditionItemCode;
            DisableCondtionType = type;
        }
    }
}
