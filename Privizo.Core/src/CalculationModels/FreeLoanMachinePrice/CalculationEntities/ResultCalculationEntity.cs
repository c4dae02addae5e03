/*
 * Holds one calculated value both before and after rounding.
 */
using Privizo.Common.Calculator.Calculators;

namespace Privizo.Core.CalculationModels.FreeLoanMachinePrice.CalculationEntities
{
    /// <summary>
    /// 算出結果情報の値です。
    /// </summary>
    public class ResultCalculationEntity
    {
        /// <summary>
        /// 算出した元の値を取得します。
        /// </summary>
        public decimal SourceValue { get; }

        /// <summary>
        /// 丸めを行った後の値を取得します。
        /// </summary>
        public decimal RoundedValue { get; }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="sourceValue"></param>
        /// <param name="roundedValue"></param>
        public ResultCalculationEntity(decimal sourceValue, decimal roundedValue)
        {
            // Both values are set only here and are read-only afterwards, so an instance never
            // changes once it is built.
            this.SourceValue = sourceValue;
            this.RoundedValue = roundedValue;
        }
    }
}
