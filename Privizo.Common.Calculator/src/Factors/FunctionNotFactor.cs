using System.Collections.Generic;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// NOT論理演算ファンクションクラス<br />
	/// 論理演算NOTをファンクションとして定義する。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// not[param1]
	///  param1：論理式
	/// </pre>
	/// </remarks>
	/// <create>2016/12/26</create>
	/// <update>2016/12/26</update>
	/// <version>0.0.0.1</version>
	public class FunctionNotFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は’not’、引数の数は１
		/// </summary>
		public FunctionNotFactor() : base("not", 1) { }

		/// <summary>
		/// notファンクション処理
		/// </summary>
		/// <param name="stack"></param>
		/// <param name="variables"></param>
		/// <returns></returns>
		public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
		{
			// factorの引数をスタックから取得。
			List<Factor> factors = GetFactors(stack);
			// factorsがnullの場合、スタックからの取得に失敗したことを意味する。
			if (factors == null) { return false; }

			stack.Push((factors[0] as NumericFactor).Not());

			return true;
		}

	}
}
