/*
 * Sums supplied-goods amount strings by joining them with "+" into one formula and running it
 * through the formula Executor. All of this happens in the constructor, so
 * ResultSuppliedGoodsSumValue is set once construction succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.Common.Calculator;
using Privizo.Entities;

namespace Privizo.Core.CalculationModels.ConstructionPackage
{
    /// <summary>
    /// 支給品費合計計算モデル
    /// </summary>
    public class SuppliedGoodsSumCalculationModel : BaseCalculationModel
    {
        #region フィールド・プロパティ

        /// <summary>
        /// 支給品リスト
        /// </summary>
        public IEnumerable<string> SuppliedGoodsList { get; }


        /// <summary>
        /// Result text of the single formula, set only by the constructor.
        /// </summary>
        public string ResultSuppliedGoodsSumValue { get; private set;}

        #endregion

        #region コンストラクタ

        public SuppliedGoodsSumCalculationModel(IEnumerable<string> suppliedGoodsList)
        {
            this.SuppliedGoodsList = suppliedGoodsList ?? throw new ArgumentNullException();
            // Items are joined as written, e.g. "100" and "250.5" give "100+250.5", so each must
            // be text the calculator accepts.
            var sb = new StringBuilder();

            foreach(var suppliedGoodsStr in this.SuppliedGoodsList)
            {
                if(sb.Length != 0)
                {
                    sb.Append("+");
                }
                sb.Append(suppliedGoodsStr);
            }

            // An empty list becomes the formula "0" rather than an empty formula.
            if(sb.Length == 0)
            {
                sb.Append("0");
            }

            // One formula and no variables, so the sum is read back as the first calculation
            // result.
            var formula = new FormulaEntity(1, sb.ToString(), "{0}");
            var exe = new Executor
            {
                Variables = new List<VariableEntity>(),
                Formulas = new List<FormulaEntity> { formula}
            };

            exe.Execute(true);

            // 失敗したらエラーにしておく
            if (exe.HasError())
            {
                // Calculator errors abort construction, so no instance exists without a result.
                throw new Exception("支給品費合計計算エラー");
            }

            // A null result value also throws.
            ResultSuppliedGoodsSumValue = exe.CalculationResults.First().CalculationResult.Value ?? throw new ArgumentNullException();
        }

        #endregion
    }
}
