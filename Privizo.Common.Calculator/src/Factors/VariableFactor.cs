/*
 * Resolves a name during evaluation, first from the variable table and then from the formula set.
 * A formula is evaluated at most once, and its result is cached on it. Nested references recurse
 * through LazyFactor, and VariableNotFoundException carries the chain of formulas involved back to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Privizo.Common.Calculator.Exceptions;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
    public class VariableFactor : Factor
    {
        private string Value { get; set; }

        private bool IgnoreUnknown { get; set; }

        public VariableFactor()
        {
            Value = "";
            IgnoreUnknown = false;
        }
        public VariableFactor(string value, bool ignoreUnknown = false)
        {
            Value = value ?? "";
            IgnoreUnknown = ignoreUnknown;
        }

        public override string ToString()
        {
            return Value;
        }

        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
        {
            if (stack == null)
                throw new ArgumentException();

            // Variables are checked first, so a variable hides a formula of the same name.
            if (variables != null && variables.ContainsKey(Value))
                stack.Push(variables[Value]);
            else if (formulas != null)
            {
                var formula = formulas.Get(Value);
                var form = formula?.ReversePolishNotationFormulaWithRoundFormula?.Value; ;
                // A missing formula, or one without reverse Polish text, makes Eval return false
                // instead of throwing.
                if (form == null)
                    return false;

                // Reuses the stored result, and throws if that result is null.
                if (formula.IsCalculated)
                {
                    var value = formula.Result;
                    if (value == null)
                        throw new VariableNotFoundException(variables, formulas, formula, stack, "計算済みデータ参照エラー");
                    stack.Push(value);
                    formula.SetResult(value);
                }
                else
                {
                    // The formula is marked before evaluation starts, so one that refers back to
                    // itself reaches the cached branch above. While its result is still null, that
                    // branch throws instead of recursing without end.
                    formula.SetCalculated();
                    try
                    {
                        var factor = new LazyFactor("( " + form + " )", IgnoreUnknown);
                        var result = factor.EvalLazy(variables, formulas);
                        if (result != null)
                        {
                            stack.Push(result);
                            formula.SetResult(result);
                        }
                        else
                            throw new VariableNotFoundException(variables, formulas, formula, stack, "計算実行エラー");
                    }
                    catch (VariableNotFoundException e)
                    {
                        // Adds this formula to the chain unless it is already the only entry,
                        // which happens when this same formula raised the error; this keeps the
                        // report from listing it twice.
                        if (e.PartFormulas.Count != 1 || e.PartFormulas[0] != formula)
                            e.PartFormulas.Add(formula);
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any other failure is stored as an ErrorFactor, and evaluation continues;
                        // CalculateExecutor then reports that result with its message.
                        var error = new ErrorFactor(-1, "計算に失敗しました", -1);
                        stack.Push(error);
                        formula.SetResult(error);
                    }
                }
            }
            else
                throw new VariableNotFoundException(variables, formulas, stack, "変数及び計算式の取得に失敗");

            return true;
        }
    }
}
