/*
 * Computes a construction package detail's supplied-goods cost and its expense supplied-goods cost
 * by running two prepared formula sets against the same four variables. All work happens in the
 * constructor: inputs are checked, variables are built, both executors run in turn, and each set's
 * result row value is stored. Result holds the expense cost and ResultSuppliedGoodsValue holds the
 * supplied-goods cost. Values stay as strings throughout, since the calculator takes and returns
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator;
using Privizo.Entities;

namespace Privizo.Core.CalculationModels.ConstructionPackage
{
    /// <summary>
    /// 工事パッケージ明細の実行単価の計算を行います。
    /// </summary>
    public class ConstructionPackageDetailActualPriceCalculationModel : BaseCalculationModel
    {
        /// <summary>
        /// 工事パッケージの標準工事単価の計算結果
        /// </summary>
        public string ConstructionPackageStandardUnitPrice { get; }

        /// <summary>
        /// 構成割合
        /// </summary>
        public string ConstitutionRate { get; }

        /// <summary>
        /// 基準工事面積単価
        /// </summary>
        public string StandardAreaUnitPrice { get; }

        /// <summary>
        /// 見積工事面積単価
        /// </summary>
        public string EstimateAreaUnitPrice { get; }

        /// <summary>
        /// 支給品費の計算データ
        /// </summary>
        public ConstructionPackageCalculationData SuppliedGoodsCalculationData { get; }

        /// <summary>
        /// 支給品費(経費)の計算データ
        /// </summary>
        public ConstructionPackageCalculationData ExpenseSuppliedGoodsCalculationData { get; }
        
        /// <summary>
        /// 支給品費の計算結果
        /// </summary>
        public string ResultSuppliedGoodsValue { get; }

        /// <summary>
        /// 支給品費(経費)の計算結果
        /// </summary>
        public string Result { get; }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="constructionPackageStandardUnitPrice">工事パッケージの標準単価</param>
        /// <param name="constitutionRate">構成割合</param>
        /// <param name="standardAreaUnitPrice">基準工事面積単価</param>
        /// <param name="estimateAreaUnitPrice">見積工事面積単価</param>
        /// <param name="suppliedGoodsCalculationData">支給品費の計算データ</param>
        /// <param name="expenseSuppliedGoodsCalculationData">支給品費(経費)の計算データ</param>
        /// <exception cref="ArgumentNullException"></exception>
        public ConstructionPackageDetailActualPriceCalculationModel(
            string constructionPackageStandardUnitPrice, string constitutionRate, string standardAreaUnitPrice, string estimateAreaUnitPrice,
            ConstructionPackageCalculationData suppliedGoodsCalculationData, ConstructionPackageCalculationData expenseSuppliedGoodsCalculationData)
        {
            // Every argument is required. A null throws ArgumentNullException, without a parameter
            // name, before any calculation runs.
            this.ConstructionPackageStandardUnitPrice = constructionPackageStandardUnitPrice ?? throw new ArgumentNullException();
            this.ConstitutionRate = constitutionRate ?? throw new ArgumentNullException();
            this.StandardAreaUnitPrice = standardAreaUnitPrice ?? throw new ArgumentNullException();
            this.EstimateAreaUnitPrice = estimateAreaUnitPrice ?? throw new ArgumentNullException();
            this.SuppliedGoodsCalculationData = suppliedGoodsCalculationData ?? throw new ArgumentNullException();
            this.ExpenseSuppliedGoodsCalculationData = expenseSuppliedGoodsCalculationData ?? throw new ArgumentNullException();

            // The same variable list goes to both executors, so both formula sets see identical
            // inputs.
            var variables = GetVariables();

            var suppliedGoodsExecutor = new Executor
            {
                Variables = variables,
                Formulas = this.SuppliedGoodsCalculationData.Formulas
            };
            // An error in either set throws a general Exception, so no partial result is kept. The
            // expense set runs only after the supplied-goods set succeeds.
            suppliedGoodsExecutor.Execute(true);
            if (suppliedGoodsExecutor.HasError()) throw new Exception("支給品費計算エラー");

            var expenseSuppliedGoodsExecutor = new Executor
            {
                Variables = variables,
                Formulas = this.ExpenseSuppliedGoodsCalculationData.Formulas
            };
            expenseSuppliedGoodsExecutor.Execute(true);
            if (expenseSuppliedGoodsExecutor.HasError()) throw new Exception("支給品費(経費)計算エラー");

            // Only the row numbered CalculationResultSequence is read. Single throws if that row
            // is absent or appears more than once, and a null value throws ArgumentNullException.
            this.ResultSuppliedGoodsValue =
                (suppliedGoodsExecutor.CalculationResults.Single((x) => x.RowNumber.Value == this.SuppliedGoodsCalculationData.CalculationResultSequence)
                    .CalculationResult.Value ?? throw new ArgumentNullException());
            this.Result =
                (expenseSuppliedGoodsExecutor.CalculationResults.Single((x) => x.RowNumber.Value == this.ExpenseSuppliedGoodsCalculationData.CalculationResultSequence)
                    .CalculationResult.Value ?? throw new ArgumentNullException());
        }

        /// <summary>
        /// 変数を取得します。
        /// </summary>
        /// <returns></returns>
        private IEnumerable<VariableEntity> GetVariables()
        {
            // These are the names the formula texts must use: [Ps] is the standard unit price,
            // [Z*r] the composition rate, [Z*t] the standard area unit price and [Z*t'] the
            // estimate area unit price.
            return new List<VariableEntity>
            {
                new VariableEntity("[Ps]", this.ConstructionPackageStandardUnitPrice),
                new VariableEntity("[Z*r]", this.ConstitutionRate),
                new VariableEntity("[Z*t]", this.StandardAreaUnitPrice),
                new VariableEntity("[Z*t']", this.EstimateAreaUnitPrice),
            };
        }
    }
}
