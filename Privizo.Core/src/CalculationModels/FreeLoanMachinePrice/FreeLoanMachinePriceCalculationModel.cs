/*
 * Prices lent machinery as the general unit price minus the unit price, times the quantity, then
 * rounds that value with the given rounding formula. Execute builds and runs two formulas and
 * stores both values in Result, which stays null until Execute is called.
 */
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Core.CalculationModels.SurveyUnitPrice.CalculationEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.CalculationModels.FreeLoanMachinePrice
{
    /// <summary>
    /// 無償貸与機械価格を算出するモデルクラスです。
    /// </summary>
    public class FreeLoanMachinePriceCalculationModel : BaseCalculationModel
    {
        private decimal GeneralUnitPrice { get; }

        private decimal UnitPrice { get; }

        private decimal Quantity { get; }

        private string RoundFormula { get; }

        public Privizo.Core.CalculationModels.SurveyUnitPrice.CalculationEntities.ResultCalculationEntity Result { get; private set; }

        public FreeLoanMachinePriceCalculationModel(decimal genelalUnitPrice, decimal unitPrice, decimal quantity, string roundFormula)
        {
            this.GeneralUnitPrice = genelalUnitPrice;
            this.UnitPrice = unitPrice;
            this.Quantity = quantity;
            this.RoundFormula = roundFormula ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 算出を実行します。
        /// </summary>
        public void Execute()
        {
            var variables = new Dictionary<string, string>();
            variables.Add("[GU]", GeneralUnitPrice.ToString());
            variables.Add("[U]", UnitPrice.ToString());
            variables.Add("[Q]", Quantity.ToString());

            var formulaSet = new FormulaSet();
            // For example, GU 12000, U 9000 and Q 3 give [1] = 9000, and [2] passes [1] through
            // the caller's rounding formula.
            formulaSet.Add(new PartialFormula("[1]", "([GU]-[U])*[Q]", "{0}", true, false));
            formulaSet.Add(new PartialFormula("[2]", "[1]", RoundFormula, true, false));

            var c = new CalculateExecutor(variables, formulaSet, true);

            // Results are read by position, in the order the two formulas were added.
            var numericF = (c.Results.ElementAt(0).Result as NumericFactor) ?? throw new Exception();
            var roundNumericF = (c.Results.ElementAt(1).Result as NumericFactor) ?? throw new Exception();

            this.Result = new ResultCalculationEntity(numericF.ToDecimal(), roundNumericF.ToDecimal());
        }
    } 
}
