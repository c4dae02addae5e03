using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// tan正接処理ファンクションクラス。<br />
	/// 角度の正接を求める。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// tan[param1]
	///  param1：ラジアン角
	/// </pre>
	/// </remarks>
	/// <create>2017/06/20</create>
	/// <update>2017/06/20</update>
	/// <version>0.0.0.1</version>
	public class FunctionTanFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'Tan'、引数の数は１
		/// </summary>
		public FunctionTanFactor() : base("tan", 1) { }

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
			stack.Push(factor0.Tan());

			return true;
		}
	}
}
