/*
 * Unary plus, named "+s" to keep it apart from binary "+"; it takes one operand and pushes it back
 * unchanged.
 */
using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
    public class OperatorPlusSingleFactor : Factor
    {
        public OperatorPlusSingleFactor() : base("+s", 1) { }

        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
        {
            var factors = GetFactors(stack);
            if (factors == null) return false;
            // There is no cast to NumericFactor, so any factor type passes through as is; returns
            // false when GetFactors yields null.
            var single = factors[0];
            stack.Push(single);
            return true;
        }
    }
}
