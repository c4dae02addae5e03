/*
 * Wraps the estimate unit price produced by the estimate unit price model, which stores 0 here
 * when the executor's result text does not parse as a decimal.
 */
using System;

namespace Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice.CalculationEntities
{
    /// <summary>
    /// 見積単価計算結果を表すエンティティ
    /// </summary>
    public sealed class ResultCalculationEntity
    {
        /// <summary>
        /// 見積単価を取得・設定します。
        /// </summary>
        /// <value>
        /// 設定される値は、<see cref="!:Price"/> フィールドの <see cref="T:System.Decimal"/> 値です。
        /// </value>
        public decimal Price { get; set; }

        /// <summary>
        /// <see cref="T:Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice.CalculationEntities.ResultCalculationEntity"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="price">Price フィールドの初期化に使用する値です。</param>
        public ResultCalculationEntity(decimal price)
        {
            // Price keeps a public setter, so the value can still change after construction.
            Price = price;
        }
    }
}
