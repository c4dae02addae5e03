/*
 * Divides a total price by a survey quantity to get a unit price, then rounds it by the item's
 * rule and then by the common rule. Execute must be called after construction; it fills Result
 * with the unrounded quotient and the final rounded value.
 */
using Privizo.Common.Utility;
using Privizo.Core.CalculationModels.SurveyUnitPrice.CalculationEntities;
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.CalculationModels.SurveyUnitPrice
{
	public sealed class SurveyUnitPriceCalculationModel : BaseCalculationModel
	{
		private decimal TotalPrice { get; }
		private decimal SurveyQuantity { get; }
		private string RoundFormula { get; }
		private string CommonRoundFormula { get; }
		private bool IsAddUp1Yen { get; }

		public ResultCalculationEntity Result { get; private set; }

		public SurveyUnitPriceCalculationModel(decimal totalPrice, decimal surveyQuantity, string roundFormula, string commonRoundFormula, bool isAddUp1Yen)
		{
			TotalPrice = totalPrice;
			SurveyQuantity = surveyQuantity;
			RoundFormula = roundFormula;
			CommonRoundFormula = commonRoundFormula;
			IsAddUp1Yen = isAddUp1Yen;
		}

		public void Execute()
		{
			// If either value is zero, both results are zero and nothing is evaluated, which also
			// keeps [P]/[Q] from dividing by zero.
			if (TotalPrice == decimal.Zero ||
				SurveyQuantity == decimal.Zero)
			{
				Result = ResultCalculationEntity.Zero;
				return;
			}

			var valueDictionary = new Dictionary<string, string>();
			valueDictionary.Add("[P]", TotalPrice.ToString());
			valueDictionary.Add("[Q]", SurveyQuantity.ToString());

			var formulaSet = new FormulaSet();
			formulaSet.Add(new PartialFormula("[1]", "[P]/[Q]", "{0}"));

			var (roundFormula, roundFormulaCommon) = Utility.ResolveRoundFormulas(RoundFormula, CommonRoundFormula);

			// With the add-up flag, a quotient strictly between 0 and 1 becomes 1 before rounding.
			// For example, 5 / 10 = 0.5 gives 1. Zero, negatives and values of 1 or more pass
			// unchanged.
			var plusformula = IsAddUp1Yen ? "IF(AND([1]>0,[1]<1),1,[1])" : "[1]";

			formulaSet.Add(new PartialFormula("[2]", plusformula, roundFormula));
			formulaSet.Add(new PartialFormula("[3]", "[2]", roundFormulaCommon));

			var executor = new CalculateExecutor(valueDictionary, formulaSet);
			// Results are read by position: index 0 is [1] and index 2 is [3], so adding or
			// reordering formulas changes what is returned.
			Result = new ResultCalculationEntity((executor.Results.ElementAt(0).Result as NumericFactor).ToDecimal(), (executor.Results.ElementAt(2).Result as NumericFactor).ToDecimal());
		}
	}
}
