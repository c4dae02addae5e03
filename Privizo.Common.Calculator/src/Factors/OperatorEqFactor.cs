/*
 * Implements the binary "=" operator: two stack arguments are compared with NumericFactor.Eq and
 * the resulting BoolFactor is pushed.
 */
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using System.Collections.Generic;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// 等値比較演算ファンクション
	/// </summary>
	public class OperatorEqFactor : Factor
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OperatorEqFactor() : base("=", 2) { }

		/// <summary>
		/// 等値比較演算処理
		/// </summary>
		/// <param name="stack"></param>
		/// <param name="variables"></param>
		/// <param name="formulas"></param>
		/// <returns></returns>
		public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
		{
			List<Factor> factors = GetFactors(stack);
			if (factors == null) { return false; }

			NumericFactor factor0 = factors[0] as NumericFactor;
			NumericFactor factor1 = factors[1] as NumericFactor;
			// Eq compares the BigDecimalGm forms with Equals, so the result follows that type's
			// equality; a second argument that is not numeric makes Eq throw ArgumentException.
			stack.Push(factor0.Eq(factor1));

			return true;
		}
	}
}
