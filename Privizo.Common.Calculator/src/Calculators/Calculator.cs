/*
 * Evaluates formula strings. EvaluateFormulas turns the string variables into factors and has
 * every partial formula build its rounded RPN through PreCalcRound, then evaluates the run
 * expression against them. CalculateOne evaluates one expression with no formula set. Both go
 * through Evaluate, which parses first; on a parse error it returns an ErrorFactor with the
 * parser's position, message and id instead of evaluating.
 */
using System.Collections.Generic;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Calculator.Parsers;

namespace Privizo.Common.Calculator.Calculators
{
    /// <summary>
    /// 計算式の評価
    /// </summary>
    public static class Calculator
    {
        /// <summary>
        /// 部分計算式の集合を評価する。runExpression（例 "run([1],[2])"）が参照した各部分計算式に、
        /// 端数計算式を付けた結果がSetResultで登録される。
        /// </summary>
        public static void EvaluateFormulas(string runExpression, FormulaSet formulas, Dictionary<string, string> variables, bool ignoreUnknown)
        {
            var variableFactors = new Variables(variables);
            foreach (var formula in formulas.Formulas)
            {
                // PreCalcRound throws when a round formula cannot be parsed, so one bad formula
                // stops this method before the run expression is evaluated.
                formula.PreCalcRound(variableFactors);
            }
            Evaluate(runExpression, variableFactors, formulas, ignoreUnknown);
        }

        /// <summary>
        /// 部分計算式を参照しない一つの式（端数計算式など）を評価する
        /// </summary>
        public static Factor CalculateOne(string formula, Variables variables, bool ignoreUnknown)
        {
            return Evaluate(formula, variables, null, ignoreUnknown);
        }

        private static Factor Evaluate(string formula, Dictionary<string, Factor> variables, FormulaSet formulas, bool ignoreUnknown)
        {
            var parser = new Parser(formula);
            if (parser.Result.HasError)
            {
                return new ErrorFactor(parser.Result.Pos, parser.Result.Message, parser.Result.Id);
            }
            // The parser output is wrapped as "( ... )" and handed to LazyFactor, whose EvalLazy
            // result is returned as is.
            return new LazyFactor("( " + parser.GetString() + " )", ignoreUnknown).EvalLazy(variables, formulas);
        }
    }
}
