/*
 * Pairs one piece of a split formula with its position in the original formula; both are set only
 * by the constructor.
 */
using Privizo.Elements;

namespace Privizo.Common.Calculator.Entities
{
    /// <summary>
    /// 式を分割した一片と、元の式の中の位置です。
    /// </summary>
    public class FormulaPartEntity
    {
        public PositionElement Position { get; private set; }
        public FormulaElement Formula { get; private set; }

        public FormulaPartEntity(PositionElement position, FormulaElement formula)
        {
            Position = position;
            Formula = formula;
        }
    }
}
