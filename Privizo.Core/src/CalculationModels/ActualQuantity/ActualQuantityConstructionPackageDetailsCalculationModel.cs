/*
 * Computes a package detail's actual quantity from the package standard unit price, the detail's
 * constitution rate and standard area unit price, and its estimate area unit price after and
 * before correction. The constructor stores the inputs, replacing a zero corrected or uncorrected
 * price with 1. Calculate then runs a four-row formula set through CalculateExecutor, and the last
 * row's number becomes Result.
 */
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Core.CalculationModels.ActualQuantity.CalculationEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.CalculationModels.ActualQuantity
{
    /// <summary>
    /// 実数量計算モデルクラス
    /// </summary>
    public class ActualQuantityConstructionPackageDetailsCalculationModel
    {
        /// <summary>
        /// 実数量計算の式に渡す変数：（施工パッケージ）標準単価
        /// </summary>
        public decimal ConstructionPackageStandardUnitPrice { get; }
        /// <summary>
        /// 実数量計算の式に渡す変数：構成比
        /// </summary>
        public decimal ConstitutionRate { get; }
        /// <summary>
        /// 実数量計算の式に渡す変数：標準地域単価
        /// </summary>
        public decimal StandardAreaUnitPrice { get; }
        /// <summary>
        /// 実数量計算の式に渡す変数：補正後見積地域単価
        /// </summary>
        public decimal AfterCorrectionEstimateAreaUnitPrice { get; }
        /// <summary>
        /// 実数量計算の式に渡す変数：補正前見積地域単価
        /// </summary>
        public decimal BeforeCorrectionestimateAreaUnitPrice { get; }
        public ResultCalculationEntity Result { get; private set; }

        public ActualQuantityConstructionPackageDetailsCalculationModel(
            decimal constructionPackageStandardUnitPrice,
            decimal constitutionRate,
            decimal standardAreaUnitPrice,
            decimal afterCorrectionEstimateAreaUnitPrice,
            decimal beforeCorrectionestimateAreaUnitPrice)
        {
            ConstructionPackageStandardUnitPrice = constructionPackageStandardUnitPrice;
            ConstitutionRate = constitutionRate;
            StandardAreaUnitPrice = standardAreaUnitPrice;
            // A zero after-correction price is stored as 1, so the property may differ from the
            // argument. Together with the next line, this keeps [CIEAUP]/[EAUP] from dividing by
            // zero; when both are zero the ratio is 1.
            AfterCorrectionEstimateAreaUnitPrice = (afterCorrectionEstimateAreaUnitPrice == 0) ? 1 : afterCorrectionEstimateAreaUnitPrice;
            BeforeCorrectionestimateAreaUnitPrice = (beforeCorrectionestimateAreaUnitPrice == 0) ? 1 : beforeCorrectionestimateAreaUnitPrice;

            Result = Calculate();
        }

        private ResultCalculationEntity Calculate()
        {
            // The short variable names map to the properties: [CIEAUP] is the after-correction
            // price and [EAUP] the before-correction one.
            var variables = new Dictionary<string, string> {
                { "[CPSUP]", $"{ConstructionPackageStandardUnitPrice}" },
                { "[CR]", $"{ConstitutionRate}" },
                { "[SAUP]", $"{StandardAreaUnitPrice}" },
                { "[CIEAUP]", $"{AfterCorrectionEstimateAreaUnitPrice}" },
                { "[EAUP]", $"{BeforeCorrectionestimateAreaUnitPrice}" }
            };

            // Row [1] is the correction ratio, [2] the reciprocal of the standard area price, [3]
            // the rate as a fraction of 100, and [4] their product with the standard price. With
            // CPSUP 10000, CR 25, SAUP 20000, CIEAUP 22000 and EAUP 20000, this gives 1.1, 0.00005
            // and 0.25, then 10000×0.25×0.00005×1.1 = 0.1375 before the executor's output
            // formatting.
            var formulaSet = new FormulaSet {
                new PartialFormula("[1]", "[CIEAUP]/[EAUP]", "{2:1:6}"),
                new PartialFormula("[2]", "1/[SAUP]", "{2:1:6}"),
                new PartialFormula("[3]", "[CR]/100", "{2:1:6}"),
                new PartialFormula("[4]", "[CPSUP]*[3]*[2]*[1]", "{2:3:4}"),
            };

            var executor = new CalculateExecutor(variables, formulaSet);

            // Any error, a missing row or a non-numeric final result throws, so nothing is
            // returned from a partial evaluation.
            if (executor.Results == null ||
                executor.Results.Any(x => x.HasError) ||
                executor.Results.Count() != formulaSet.Count ||
                executor.Results.Last().Result is not NumericFactor numericFactor)
            {
                throw new Exception("施工パッケージ明細実数量計算エラー");
            }

            var actualQuantity = numericFactor.ToDecimal();
            return new ResultCalculationEntity(actualQuantity);
        }
    }
}
