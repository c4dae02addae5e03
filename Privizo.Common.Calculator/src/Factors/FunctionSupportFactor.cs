/*
 * Implements the and, concat, cos and if functions as stack factors. Each Eval pops its arguments
 * through GetFactors and returns false without pushing when too few are available; otherwise it
 * pushes one result factor and returns true.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
    // AND関数
    public class FunctionAndFactor : Factor
    {
        public FunctionAndFactor() : base("and", -1)
        {
        }

        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables,
            FormulaSet formulas = null)
        {
            List<Factor> factors = GetFactors(stack);
            if (factors == null)
            {
                return false;
            }
            BoolFactor ans = new BoolFactor(true);
            // Starts from true and combines only BoolFactor arguments; numbers and strings are
            // skipped, so and(true, 5) is true and a call with zero arguments yields true. The
            // loop stops at the first false.
            foreach (Factor v in factors)
            {
                if (v is BoolFactor)
                {
                    ans = ((NumericFactor) ans).And(v as NumericFactor);
                    if (!ans.ToBool())
                    {
                        break;
                    }
                }
            }
            stack.Push(ans);
            return true;
        }
    }

    public class FunctionConcatFactor : Factor
    {
        public FunctionConcatFactor() : base("concat", -1)
        {
        }

        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables,
            FormulaSet formulas = null)
        {
            List<Factor> factors = GetFactors(stack);
            if (factors == null)
            {
                return false;
            }
            // Joins each argument's ToString with no separator, in pop order; a bool contributes
            // "1" or "0".
            string ans = string.Join("", factors.Select(x => x.ToString()));
            stack.Push(new StringFactor(ans, false));
            return true;
        }
    }

    // COS関数
    public class FunctionCosFactor : Factor
    {
        public FunctionCosFactor() : base("cos", 1)
        {
        }

        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables,
            FormulaSet formulas = null)
        {
            List<Factor> factors = GetFactors(stack);
            if (factors == null)
            {
                return false;
            }
            // The single argument must be numeric; a string argument fails this cast with
            // InvalidCastException.
            NumericFactor v = (NumericFactor) factors[0];
            stack.Push(v.Cos());
            return true;
        }
    }

    // If関数
    public class FunctionIfFactor : Factor
    {
        public FunctionIfFactor() : base("if", 3)
        {
        }

        // IF(条件,式1,式2)
        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables,
            FormulaSet formulas = null)
        {
            List<Factor> factors = GetFactors(stack);
            if (factors == null)
            {
                return false;
            }
            // A non-numeric condition returns false after its three arguments have already been
            // popped.
            if (!(factors[0] is NumericFactor))
            {
                return false;
            }
            Factor result = (factors[0] as NumericFactor).ToBool() ? factors[1] : factors[2];
            // A lazy branch is evaluated only when chosen, so the other branch's expression never
            // runs; a branch that is not lazy is pushed as is.
            if (result is LazyFactor)
            {
                Factor lazy = (result as LazyFactor).EvalLazy(variables, formulas);
                stack.Push(lazy);
                return true;
            }
            if (result != null)
            {
                stack.Push(result);
                return true;
            }
            return false;
        }
    }
}
