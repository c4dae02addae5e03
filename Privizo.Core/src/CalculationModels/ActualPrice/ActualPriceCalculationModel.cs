/*
 * Carries an amount up through a branch row the way the branch's own price is formed: the amount
 * per survey quantity is rounded as a survey unit price, taken as the unit price, and multiplied
 * by the branch's quantity into a price. Each step rounds by its own formula and then by the
 * common one, a "{1}" own formula taking the common one in its place. The constructor computes
 * Result.
 */
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Utility;
using Privizo.Core.CalculationModels.SurveyUnitPrice.CalculationEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.CalculationModels.ActualPrice
{
    /// <summary>
    /// 実金額計算モデルクラス
    /// </summary>
    public class ActualPriceCalculationModel : BaseCalculationModel
    {
        public ResultCalculationEntity Result { get; }

        public ActualPriceCalculationModel(decimal currentActualPrice, decimal surveyQuantity, decimal quantity,
            string commonSurveyUnitPriceRoundFormula, string commonUnitPriceRoundFormula, string commonPriceRoundFormula,
            string surveyUnitPriceRoundFormula, string unitPriceRoundFormula, string priceRoundFormula)
        {
            if (surveyQuantity == 0 || quantity == 0)
            {
                Result = ResultCalculationEntity.Zero;
                return;
            }

            var variables = new Dictionary<string, string>
            {
                { "[P]", $"{currentActualPrice}" },
                { "[SQ]", $"{surveyQuantity}" },
                { "[Q]", $"{quantity}" },
            };

            var (surveyRound, surveyCommon) = Utility.ResolveRoundFormulas(Or0(surveyUnitPriceRoundFormula), Or0(commonSurveyUnitPriceRoundFormula));
            var (unitPriceRound, unitPriceCommon) = Utility.ResolveRoundFormulas(Or0(unitPriceRoundFormula), Or0(commonUnitPriceRoundFormula));
            var (priceRound, priceCommon) = Utility.ResolveRoundFormulas(Or0(priceRoundFormula), Or0(commonPriceRoundFormula));

            var formulaSet = new FormulaSet
            {
                new PartialFormula("[1]", "[P]/[SQ]", surveyRound),
                new PartialFormula("[2]", "[1]", surveyCommon),
                new PartialFormula("[3]", "[2]", unitPriceRound),
                new PartialFormula("[4]", "[3]", unitPriceCommon),
                new PartialFormula("[5]", "[4]*[Q]", priceRound),
                new PartialFormula("[6]", "[5]", priceCommon),
            };

            var executor = new CalculateExecutor(variables, formulaSet);
            if (executor.Results == null ||
                executor.Results.Any(x => x.HasError) ||
                executor.Results.Count() != formulaSet.Count ||
                executor.Results.Last().Result is not NumericFactor rounded ||
                executor.Results.First().Result is not NumericFactor source)
            {
                throw new Exception("実金額計算エラー");
            }

            Result = new ResultCalculationEntity(source.ToDecimal() * quantity, rounded.ToDecimal());
        }

        private static string Or0(string roundFormula) => string.IsNullOrEmpty(roundFormula) ? "{0}" : roundFormula;
    }
}
