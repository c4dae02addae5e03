/*
 * Immutable holder for the value produced by CorrectedValueCalculationModel.Execute. It carries
 * only the already rounded number and performs no calculation.
 */
namespace Privizo.Core.CalculationModels.Correction.CalculationEntities
{
    /// <summary>
    /// 補正された値の計算結果
    /// </summary>
    public sealed class ResultCalculationEntity
    {
        /// <summary>
        /// 補正された値
        /// </summary>
        public decimal CorrectedValue { get; }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="correctedValue"></param>
        public ResultCalculationEntity(decimal correctedValue)
        {
            this.CorrectedValue = correctedValue;
        }
    }
}
