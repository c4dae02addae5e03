/*
 * Scales a quantity by the ratio of the current actual quantity to the survey quantity to give the
 * new actual quantity. The constructor stores the three inputs and runs Calculate once.
 * CalculateExecutor evaluates a three-row formula set with rounding, and the last row's numeric
 * value becomes Result.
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
    public class ActualQuantityCalculationModel:BaseCalculationModel
    {
        private decimal CurrentActualQuantity { get; }
        private decimal SurveyQuantity { get; }
        private decimal Quantity { get; }

        public ResultCalculationEntity Result { get; private set; }

        public ActualQuantityCalculationModel(decimal currentActualQuantity, decimal surveyQuantity, decimal quantity)
        {
            CurrentActualQuantity = currentActualQuantity;
            SurveyQuantity = surveyQuantity;
            Quantity = quantity;

            Result = Calculate();
        }

        private ResultCalculationEntity Calculate()
        {
            // A zero survey quantity or zero quantity returns the shared zero result at once,
            // which also keeps [TQ]/[SQ] from dividing by zero.
            if (SurveyQuantity == 0 || Quantity == 0)
            {
                return ResultCalculationEntity.Zero;
            }

            var variables = new Dictionary<string, string> {
                { "[TQ]", $"{CurrentActualQuantity}" },
                { "[SQ]", $"{SurveyQuantity}" },
                { "[Q]", $"{Quantity}"}
            };

            // Rows run in order and each can use the earlier ones: [1] is TQ/SQ, [2] copies it and
            // [3] multiplies it by Q. With TQ 30, SQ 40 and Q 100, this gives 0.75, 0.75 and 75.
            var formulaSet = new FormulaSet {
                new PartialFormula("[1]", "[TQ]/[SQ]", "{0}"),
                new PartialFormula("[2]", "[1]", "{0}"),
                new PartialFormula("[3]", "[2]*[Q]", "{0}"),
            };

            var executor = new CalculateExecutor(variables, formulaSet);

            // A missing result set, any error row, a missing row or a non-numeric last result
            // throws. Otherwise the pattern binds numericFactor for the next step.
            if (executor.Results == null ||
                executor.Results.Any(x => x.HasError) ||
                executor.Results.Count() != formulaSet.Count ||
                executor.Results.Last().Result is not NumericFactor numericFactor)
            {
                throw new Exception("実数量計算エラー");
            }

            var actualQuantity = numericFactor.ToDecimal();
            return new ResultCalculationEntity(actualQuantity);
        }
    }
}
