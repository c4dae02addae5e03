/*
 * Implements the binary "+" operator: it takes two arguments from the evaluation stack through
 * GetFactors, adds them as NumericFactor values and pushes the sum, returning false with nothing
 * pushed when GetFactors yields null.
 */
using System.Collections.Generic;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// 加算演算ファンクション
	/// </summary>
	public class OperatorAddFactor : Factor
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OperatorAddFactor() : base("+", 2) { }

		/// <summary>
		/// 加算演算処理
		/// </summary>
		/// <param name="stack"></param>
		/// <param name="variables"></param>
		/// <param name="formulas"></param>
		/// <returns></returns>
		public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
		{
			List<Factor> factors = GetFactors(stack);
			if (factors != null)
			{
				NumericFactor factor0 = factors[0] as NumericFactor;
				NumericFactor factor1 = factors[1] as NumericFactor;
				// Add sums the BigDecimalGm forms and rebuilds the result through Create; a second
				// argument that is not a NumericFactor makes Add throw ArgumentException.
				stack.Push(factor0.Add(factor1));

				return true;
			}

			return false;
		}
	}
}
