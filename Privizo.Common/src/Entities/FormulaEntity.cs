/*
 * Pairs a row number with a formula and its rounding formula, all fixed at construction since
 * every setter is private.
 */
using Privizo.Elements;

namespace Privizo.Entities
{
    /// <summary>
    /// 行番号付きの計算式と丸め式です。
    /// </summary>
    public class FormulaEntity
    {
        public RowNumberElement RowNumber { get; private set; }
        public FormulaElement Formula { get; private set; }
        public FormulaElement RoundFormula { get; private set; }

        public FormulaEntity(RowNumberElement rowNumber, FormulaElement formula, FormulaElement roundFormula)
        {
            RowNumber = rowNumber;
            Formula = formula;
            RoundFormula = roundFormula;
        }

        /// <summary>
        /// Wraps each raw value in its element, the rounding formula in a FormulaElement just like
        /// the main formula.
        /// </summary>
        public FormulaEntity(int rowNumber, string formula, string roundFormula)
            : this(new RowNumberElement(rowNumber), new FormulaElement(formula), new FormulaElement(roundFormula))
        {
        }
    }
}
