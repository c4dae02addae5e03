using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// powerべき乗処理ファンクションクラス。<br />
	/// 数値を指定した指数でべき乗する。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// power[param1,param2]
	///  param1：対象の数値
	///  param2：指数
	/// </pre>
	/// </remarks>
	/// <create>2017/04/21</create>
	/// <update>2017/04/21</update>
	/// <version>0.0.0.1</version>
	public class FunctionPowerFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'power'、引数の数は２
		/// </summary>
		public FunctionPowerFactor() : base("power", 2) { }

		/// <summary>
		/// power処理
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
			// ※この場合は、参照透過性を守るため、引数を変更せずに演算し、戻り値として返す。
			stack.Push(factor0.Exp(factor1));

			return true;
		}
	}
}
