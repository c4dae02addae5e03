/*
 * Computes a construction package's estimate unit price by feeding its component values into a
 * formula set run by the calculator's Executor. The constructor does all the work. It null-checks
 * and stores the [P] price entity, the K, R and Z rate entities, the K1–K3, R1–R4, Z1–Z4 and S
 * area price entities, the optional supplied goods price and the calculation data. GetVariables
 * then turns these into named string variables, and the executor evaluates
 * CalculationData.Formulas. The row numbered CalculationData.CalculationResultSequence is parsed
 * into Result, and any failure throws.
 */
using Newtonsoft.Json.Linq;
using Privizo.Common.Calculator;
using Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice.CalculationEntities;
using Privizo.Entities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice
{
    /// <summary>
    /// 施工パッケージ見積単価計算モデルクラス
    /// </summary>
    public sealed class EstimateUnitPriceCalculationModel : BaseCalculationModel
    {
        /// <summary>[P]</summary>
        private ConstructionPackageDetailStandardUnitPriceCalculationEntity ConstructionPackageDetailP { get; }
        /// <summary>[K]</summary>
        private ConstructionPackageDetailRateCalculationEntity ConstructionPackageDetailK { get; }
        /// <summary>[K1]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailK1 { get; }
        /// <summary>[K2]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailK2 { get; }
        /// <summary>[K3]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailK3 { get; }
        /// <summary>[R]</summary>
        private ConstructionPackageDetailRateCalculationEntity ConstructionPackageDetailR { get; }
        /// <summary>[R1]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailR1 { get; }
        /// <summary>[R2]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailR2 { get; }
        /// <summary>[R3]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailR3 { get; }
        /// <summary>[R4]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailR4 { get; }
        /// <summary>[Z]</summary>
        private ConstructionPackageDetailRateCalculationEntity ConstructionPackageDetailZ { get; }
        /// <summary>[Z1]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailZ1 { get; }
        /// <summary>[Z2]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailZ2 { get; }
        /// <summary>[Z3]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailZ3 { get; }
        /// <summary>[Z4]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailZ4 { get; }
        /// <summary>[S]</summary>
        private ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity ConstructionPackageDetailS { get; }
        /// <summary>[SG]</summary>
        private string SuppliedGoodsPrice { get; }

        /// <summary>
        /// Supplies the formulas to run and the row number whose result becomes the estimate unit
        /// price.
        /// </summary>
        private ConstructionPackageCalculationData CalculationData { get; }

        /// <summary>
        /// Set only inside the constructor, and never null once construction finishes, because
        /// every failure path throws instead.
        /// </summary>
        public ResultCalculationEntity Result { get; private set; }

        /// <summary>
        /// All inputs must be given at once. There is no separate calculate call: creating the
        /// object runs the formulas immediately, and any error surfaces as an exception from the
        /// constructor.
        /// </summary>
        public EstimateUnitPriceCalculationModel(
            ConstructionPackageDetailStandardUnitPriceCalculationEntity constructionPackageDetailP,
            ConstructionPackageDetailRateCalculationEntity constructionPackageDetailK,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailK1,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailK2,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailK3,
            ConstructionPackageDetailRateCalculationEntity constructionPackageDetailR,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailR1,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailR2,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailR3,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailR4,
            ConstructionPackageDetailRateCalculationEntity constructionPackageDetailZ,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailZ1,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailZ2,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailZ3,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailZ4,
            ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity constructionPackageDetailS,
            string suppliedGoodsPrice,
            ConstructionPackageCalculationData calculationData
        )
        {
            // Every entity argument is mandatory, and the first null one raises
            // ArgumentNullException before any formula runs. A component with no data can be
            // passed as a default-constructed entity, which carries a zero rate and zero prices.
            ConstructionPackageDetailP = constructionPackageDetailP ?? throw new ArgumentNullException();
            ConstructionPackageDetailK = constructionPackageDetailK ?? throw new ArgumentNullException();
            ConstructionPackageDetailK1 = constructionPackageDetailK1 ?? throw new ArgumentNullException();
            ConstructionPackageDetailK2 = constructionPackageDetailK2 ?? throw new ArgumentNullException();
            ConstructionPackageDetailK3 = constructionPackageDetailK3 ?? throw new ArgumentNullException();
            ConstructionPackageDetailR = constructionPackageDetailR ?? throw new ArgumentNullException();
            ConstructionPackageDetailR1 = constructionPackageDetailR1 ?? throw new ArgumentNullException();
            ConstructionPackageDetailR2 = constructionPackageDetailR2 ?? throw new ArgumentNullException();
            ConstructionPackageDetailR3 = constructionPackageDetailR3 ?? throw new ArgumentNullException();
            ConstructionPackageDetailR4 = constructionPackageDetailR4 ?? throw new ArgumentNullException();
            ConstructionPackageDetailZ = constructionPackageDetailZ ?? throw new ArgumentNullException();
            ConstructionPackageDetailZ1 = constructionPackageDetailZ1 ?? throw new ArgumentNullException();
            ConstructionPackageDetailZ2 = constructionPackageDetailZ2 ?? throw new ArgumentNullException();
            ConstructionPackageDetailZ3 = constructionPackageDetailZ3 ?? throw new ArgumentNullException();
            ConstructionPackageDetailZ4 = constructionPackageDetailZ4 ?? throw new ArgumentNullException();
            ConstructionPackageDetailS = constructionPackageDetailS ?? throw new ArgumentNullException();
            // The supplied goods price is the only optional input. It stays a raw string and is
            // not parsed or checked here; null means no [SG] variable is added.
            SuppliedGoodsPrice = suppliedGoodsPrice;
            // CalculationData is checked last, but all fields must be assigned before GetVariables
            // reads them on the next step.
            CalculationData = calculationData ?? throw new ArgumentNullException();

            // The decimal values become strings here, so the executor receives them in the text
            // form produced by decimal.ToString.
            var variables = GetVariables();

            // The executor gets both the variable list and the formula rows, and the formulas
            // refer to the variables by bracketed names such as [Ps] or [K1t'].
            var executor = new Executor
            {
                Variables = variables,
                Formulas = CalculationData.Formulas
            };

            // The executor evaluates each formula with its round formula.
            executor.Execute();

            // Any error the executor reports aborts construction with a general Exception, and no
            // partial Result is kept.
            if (executor.HasError())
            {
                throw new Exception("施工パッケージ積算単価計算エラー");
            }

            // Single requires exactly one result row numbered CalculationResultSequence and throws
            // InvalidOperationException if there is none or more than one. Intermediate rows are
            // ignored; only this row's text is used.
            string result = executor.CalculationResults.Single(x => x.RowNumber.Value == CalculationData.CalculationResultSequence)
                .CalculationResult.Value;

            // A result text such as "48250" becomes a Price of 48250. Text that does not parse as
            // a decimal, including null, yields a Result of 0 rather than an exception.
            Result = (decimal.TryParse(result, out var price))
                ? new ResultCalculationEntity(price)
                : new ResultCalculationEntity(0);
        }

        /// <summary>
        /// 変数のリストを取得する。
        /// </summary>
        /// <returns>計算に使用する変数のリスト</returns>
        private IEnumerable<VariableEntity> GetVariables()
        {
            // Variable names follow one pattern: the group letter, then r for ConstitutionRate, t
            // for StandardAreaUnitPrice and t' for EstimateAreaUnitPrice, while [Ps] carries the
            // standard unit price. K, R and Z contribute only their rate; their numbered rows and
            // S add the rate plus both area prices. For example, a K1 entity built from "30",
            // "20000" and "22000" yields [K1r]=30, [K1t]=20000 and [K1t']=22000.
            var variables = new List<VariableEntity>
            {
                new VariableEntity("[Ps]", ConstructionPackageDetailP.StandardUnitPrice.ToString()),
                new VariableEntity("[Kr]", ConstructionPackageDetailK.ConstitutionRate.ToString()),
                new VariableEntity("[K1r]", ConstructionPackageDetailK1.ConstitutionRate.ToString()),
                new VariableEntity("[K1t]", ConstructionPackageDetailK1.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[K1t']", ConstructionPackageDetailK1.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[K2r]", ConstructionPackageDetailK2.ConstitutionRate.ToString()),
                new VariableEntity("[K2t]", ConstructionPackageDetailK2.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[K2t']", ConstructionPackageDetailK2.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[K3r]", ConstructionPackageDetailK3.ConstitutionRate.ToString()),
                new VariableEntity("[K3t]", ConstructionPackageDetailK3.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[K3t']", ConstructionPackageDetailK3.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[Rr]", ConstructionPackageDetailR.ConstitutionRate.ToString()),
                new VariableEntity("[R1r]", ConstructionPackageDetailR1.ConstitutionRate.ToString()),
                new VariableEntity("[R1t]", ConstructionPackageDetailR1.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[R1t']",ConstructionPackageDetailR1.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[R2r]", ConstructionPackageDetailR2.ConstitutionRate.ToString()),
                new VariableEntity("[R2t]", ConstructionPackageDetailR2.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[R2t']",ConstructionPackageDetailR2.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[R3r]", ConstructionPackageDetailR3.ConstitutionRate.ToString()),
                new VariableEntity("[R3t]", ConstructionPackageDetailR3.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[R3t']",ConstructionPackageDetailR3.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[R4r]", ConstructionPackageDetailR4.ConstitutionRate.ToString()),
                new VariableEntity("[R4t]", ConstructionPackageDetailR4.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[R4t']",ConstructionPackageDetailR4.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[Zr]", ConstructionPackageDetailZ.ConstitutionRate.ToString()),
                new VariableEntity("[Z1r]", ConstructionPackageDetailZ1.ConstitutionRate.ToString()),
                new VariableEntity("[Z1t]", ConstructionPackageDetailZ1.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[Z1t']",ConstructionPackageDetailZ1.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[Z2r]", ConstructionPackageDetailZ2.ConstitutionRate.ToString()),
                new VariableEntity("[Z2t]", ConstructionPackageDetailZ2.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[Z2t']",ConstructionPackageDetailZ2.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[Z3r]", ConstructionPackageDetailZ3.ConstitutionRate.ToString()),
                new VariableEntity("[Z3t]", ConstructionPackageDetailZ3.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[Z3t']",ConstructionPackageDetailZ3.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[Z4r]", ConstructionPackageDetailZ4.ConstitutionRate.ToString()),
                new VariableEntity("[Z4t]", ConstructionPackageDetailZ4.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[Z4t']",ConstructionPackageDetailZ4.EstimateAreaUnitPrice.ToString()),
                new VariableEntity("[Sr]", ConstructionPackageDetailS.ConstitutionRate.ToString()),
                new VariableEntity("[St]", ConstructionPackageDetailS.StandardAreaUnitPrice.ToString()),
                new VariableEntity("[St']",ConstructionPackageDetailS.EstimateAreaUnitPrice.ToString())
            };

            // [SG] is appended only when a supplied goods price was given, so formulas see it only
            // in that case. Any non-null text goes in unchanged.
            if(SuppliedGoodsPrice != null)
            {
                variables.Add(new VariableEntity("[SG]", SuppliedGoodsPrice));
            }
            // The returned list holds 40 fixed variables, plus [SG] when present.
            return variables;
        }
    }
}
