using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// べき乗演算ファンクション<br />
	/// ※ "^"の明示バージョン。
	/// </summary>
	public class OperatorExpFactor : Factor
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public OperatorExpFactor() : base("^", 2) { }

		/// <summary>
		/// べき乗演算処理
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
			stack.Push(factor0.Exp(factor1));

			return true;
		}
	}
}
