using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// sqrtルート処理ファンクションクラス。<br />
	/// 数値のルートを求める。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// sqrt[param1]
	///  param1：対象の数値
	/// </pre>
	/// </remarks>
	/// <create>2017/04/21</create>
	/// <update>2017/04/21</update>
	/// <version>0.0.0.1</version>
	public class FunctionSqrtFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'sqrt'、引数の数は１
		/// </summary>
		public FunctionSqrtFactor() : base("sqrt", 1) { }

		/// <summary>
		/// sqrt処理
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
			// ※この場合は、参照透過性を守るため、引数を変更せずに演算し、戻り値として返す。
			stack.Push(factor0.Sqrt());

			return true;
		}
	}
}
