/*
 * Factor for a name that stands for a whole formula. Eval looks up the formula text in the
 * FormulaSet and evaluates it, wrapped in parentheses, through LazyFactor. It then pushes the
 * result and records it on the set.
 */
using System;
using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
    public class UnknownFactor : Factor
    {
        public string Value { get; private set; }

        public bool IgnoreUnknown { get; private set; }

        public UnknownFactor(string value, bool ignoreUnknown = false)
        {
            Value = value ?? "";
            IgnoreUnknown = ignoreUnknown;
        }

        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
        {
            if (stack == null)
                throw new ArgumentException();

            if (formulas == null)
                throw new Exception();

            var form = formulas.GetFormula(Value);
            // A missing formula throws an Exception whose message is the name itself.
            if (form == null)
                throw new Exception(Value);
            try
            {
                var factor = new LazyFactor("( " + form + " )", IgnoreUnknown);
                var result = factor.EvalLazy(variables, formulas);

                stack.Push(result);
                formulas.SetResult(Value, result);
            }
            catch (Exception) when (IgnoreUnknown)
            {
                // With IgnoreUnknown set, any evaluation failure pushes zero instead and records
                // no result; without it, the exception propagates.
                Factor errFactor = new BigDecimalFactor(0.0);
                stack.Push(errFactor);
            }
            return true;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
