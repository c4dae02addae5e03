/*
 * Immutable record pairing a row number with a formula and its rounding formula, all set only
 * through the constructor.
 */
using Privizo.Elements;

namespace Privizo.Common.Calculator.Entities
{
    public class CalculationEntity
    {
        public RowNumberElement RowNumber { get; private set; }
        public FormulaElement Formula { get; private set; }
        public FormulaElement RoundFormula { get; private set; }
        public CalculationEntity(RowNumberElement rowNumber, FormulaElement formula, FormulaElement roundFormula)
        {
            RowNumber = rowNumber;
            Formula = formula;
            RoundFormula = roundFormula;
        }
    }
}
