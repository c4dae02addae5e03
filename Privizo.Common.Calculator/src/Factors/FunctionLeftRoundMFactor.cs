using Privizo.Common.Calculator.Formulas;
using System.Collections.Generic;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// round左四捨五入（上限を取る）処理ファンクションクラス。<br />
	/// 有効桁数を指定して左四捨五入する。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// [param1]leftroundm[param2]
	///  param1：対象の数値
	///  param2：有効桁数
	/// </pre>
	/// </remarks>
	/// <create>2016/12/17</create>
	/// <update>2016/12/17</update>
	/// <version>0.0.0.1</version>
	public class FunctionLeftRoundMFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'leftroundm'、引数の数は２
		/// </summary>
		public FunctionLeftRoundMFactor() : base("leftroundm", 2) { }

		/// <summary>
		/// leftroundm処理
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
			NumericFactor factor1 = (NumericFactor)factors[1];
			// 取得したfactorの値を処理してスタックに返す。
			stack.Push(factor0.LeftRoundM(factor1));

			return true;
		}
	}
}
