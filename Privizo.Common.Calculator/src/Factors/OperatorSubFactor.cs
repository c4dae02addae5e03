/*
 * Binary "-" operator for stack evaluation: GetFactors takes its two operands, NumericFactor.Sub
 * subtracts them and the difference is pushed.
 */
using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
    public class OperatorSubFactor : Factor
    {
        public OperatorSubFactor() : base("-", 2) { }

        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
        {
            var factors = GetFactors(stack);
            // Returns false when GetFactors yields null; factors[0] is the left operand, from
            // which the right is subtracted.
            if (factors == null) return false;
            var left = factors[0] as NumericFactor;
            var right = factors[1] as NumericFactor;

            stack.Push(left.Sub(right));
            return true;
        }
    }
}
