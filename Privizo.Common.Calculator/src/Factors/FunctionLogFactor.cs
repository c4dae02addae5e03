using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// 常用対数処理ファンクションクラス。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// log[param1]
	///  param1：対象の数値
	/// </pre>
	/// </remarks>
	/// <create>2017/06/20</create>
	/// <update>2017/06/20</update>
	/// <version>0.0.0.1</version>
	public class FunctionLogFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'log'、引数の数は１。<br />
		/// ※暗黙的にLog10扱いとしている。
		/// </summary>
		public FunctionLogFactor() : base("log", 1) { }

		/// <summary>
		/// ファンクション処理
		/// </summary>
		/// <param name="stack"></param>
		/// <param name="variables"></param>
		/// <param name="formulas"></param>
		/// <returns></returns>
		public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
		{
			// factorの引数をスタックから取得。
			List<Factor> factors = GetFactors(stack);
			// factorsがnullの場合、スタックからの取得に失敗したことを意味する。
			if (factors == null) { return false; }

			NumericFactor factor0 = (NumericFactor)factors[0];
			// 取得したfactorの値を処理してスタックに返す。
			stack.Push(factor0.Log10());

			return true;
		}
	}
}
