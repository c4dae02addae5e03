/*
 * Holds an actual quantity result as an immutable decimal, and both actual quantity models return
 * it.
 */
namespace Privizo.Core.CalculationModels.ActualQuantity.CalculationEntities
{
    /// <summary>
    /// 実数量計算結果を表すエンティティ
    /// </summary>
    public class ResultCalculationEntity
    {
        /// <summary>
        /// 四捨五入された値を取得する
        /// </summary>
        public decimal RoundedValue { get; }
        /// <summary>
        /// RoundedValue has no setter, so this single zero instance can be returned for every zero
        /// result without copying.
        /// </summary>
        public static readonly ResultCalculationEntity Zero = new ResultCalculationEntity(0);

        /// <summary>
        /// <see cref="T:Privizo.Core.CalculationModels.ActualQuantity.CalculationEntities.ResultCalculationEntity"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="roundedValue">RoundedValueフィールドの初期化に使用する値です。</param>
        public ResultCalculationEntity(decimal roundedValue)
        {
            RoundedValue = roundedValue;
        }
    }
}
