/*
 * Evaluates a token list already in reverse Polish order with a stack. Each token becomes a factor
 * through FactorFactory, and that factor's Eval pops its operands and pushes its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Calculators
{
    /// <summary>
    /// 逆ポーランド記法に分割した式を、スタックを使って評価する
    /// </summary>
    public class Evaluator
    {
        private List<string> Tokens { get; }

        public Evaluator(List<string> tokens)
        {
            // A null token list throws ArgumentException at construction.
            Tokens = tokens ?? throw new ArgumentException();
        }

        /// <summary>
        /// 評価結果を返す。評価できないトークンがあれば、その位置（トークンの番号）のErrorFactorを返す。
        /// 参照した式の結果がErrorFactorで、それを演算子・関数（runを除く）に渡すときは、そのErrorFactorを返す。
        /// </summary>
        public Factor Eval(Dictionary<string, Factor> variables, FormulaSet formulas = null)
        {
            var stack = new Stack<Factor>();
            for (var i = 0; i < Tokens.Count; i++)
            {
                var token = Tokens[i];
                var factor = FactorFactory.Make(token);
                // Stack<T> enumerates from the top, so this finds the most recently pushed
                // ErrorFactor; the whole stack is scanned for each token.
                var error = stack.OfType<ErrorFactor>().FirstOrDefault();
                if (error != null && FactorFactory.IsOperatorOrFunction(token) && !(factor is FunctionRunFactor))
                {
                    return error;
                }
                if (!factor.Eval(stack, variables, formulas))
                {
                    return new ErrorFactor(i, FactorFactory.IsVariable(token) ? $"変数{token}が定義されていません" : $"{token}の計算に失敗しました");
                }
            }
            // Exactly one factor must remain. "1 2" leaves two and an empty list leaves none, and
            // both give an ErrorFactor at position Tokens.Count.
            return stack.Count == 1 ? stack.Pop() : new ErrorFactor(Tokens.Count, "計算式が不正です");
        }
    }
}
