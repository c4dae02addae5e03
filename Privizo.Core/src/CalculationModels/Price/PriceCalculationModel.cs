/*
 * Prices a work item as unit price times quantity times the product of its price corrections. It
 * rounds by the item's rule and then the common one, and keeps both the unrounded and the final
 * value. Execute must be called after construction to fill Result.
 */
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Utility;
using Privizo.Core.CalculationModels.Price.CalculationEntities;
using Privizo.Core.Entities.Stack;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using System;

namespace Privizo.Core.CalculationModels.Price
{
	public sealed class PriceCalculationModel : BaseCalculationModel
	{
		private StackEntity Stack { get; }
		private decimal UnitPrice { get; }
		private string CommonRoundFormula { get; }
		private bool IsPositiveDirection { get; }

		public ResultCalculationEntity Result { get; private set; }

		public PriceCalculationModel(StackEntity stack, decimal unitPrice, string commonRoundFormula, RoundDirectionType minusRoundDirection)
		{
			Stack = stack ?? throw new ArgumentNullException(nameof(stack));
			UnitPrice = unitPrice;
			CommonRoundFormula = commonRoundFormula ?? throw new ArgumentNullException(nameof(commonRoundFormula));
			// The flag is true only for RoundDirectionType.Plus and is passed to both rounding
			// steps.
			IsPositiveDirection = (minusRoundDirection == RoundDirectionType.Plus);
		}

		public void Execute()
		{
			var valueDictionary = new Dictionary<string, string>();
			valueDictionary.Add("[U]", UnitPrice.ToString());
			valueDictionary.Add("[Q]", Stack.Quantity.ToDecimal().ToString());

			var (roundFormula, roundFormulaCommon) = Utility.ResolveRoundFormulas(Stack.PriceRoundFormula.Value, CommonRoundFormula);

			string correctionValue;
			{
				// Correction values are joined as formula text, so 1.1 and 0.9 give "1.1*0.9",
				// which evaluates to 0.99. With no corrections the factor is "1".
				var value = string.Join("*", Stack.GetPriceCorrections().Select(x => x.CorrectionValue.Value).ToArray());
				correctionValue = string.IsNullOrEmpty(value) ? "1" : value;
			}

			var formulaSet = new FormulaSet();
			formulaSet.Add(new PartialFormula("[1]", correctionValue, "{0}"));
			formulaSet.Add(new PartialFormula("[2]", "[U]*[Q]*[1]", "{0}"));
			formulaSet.Add(new PartialFormula("[3]", "[2]", roundFormula, IsPositiveDirection));
			formulaSet.Add(new PartialFormula("[4]", "[3]", roundFormulaCommon, IsPositiveDirection));

			var executor = new CalculateExecutor(valueDictionary, formulaSet);
			// Index 1 is [2], the unrounded U*Q*[1], for example 1000 * 3 * 0.99 = 2970. Index 3
			// is [4], the value after both roundings.
			Result = new ResultCalculationEntity(((NumericFactor)executor.Results.ElementAt(1).Result).ToDecimal(), ((NumericFactor)executor.Results.ElementAt(3).Result).ToDecimal());
		}
	}
}
