using System.Collections.Generic;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// round切落し処理ファンクションクラス。<br />
	/// 桁数を指定して切り捨てる。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// [param1]rounddown[param2]
	///  param1：対象の数値
	///  param2：有効桁数
	/// </pre>
	/// </remarks>
	/// <create>2016/11/29</create>
	/// <update>2016/11/29</update>
	/// <version>0.0.0.1</version>
	public class FunctionRoundDownFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'rounddown'、引数の数は２
		/// </summary>
		public FunctionRoundDownFactor() : base("rounddown", 2) { }

		/// <summary>
		/// rounddown処理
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

			if((factors[0] is NumericFactor) && (factors[1] is NumericFactor))
			{
				NumericFactor factor0 = (NumericFactor)factors[0];
				NumericFactor factor1 = (NumericFactor)factors[1];
				// 取得したfactorの値を処理してスタックに返す。
				stack.Push(factor0.RoundDown(factor1));

				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// round切落し（上限を取る）処理ファンクションクラス。<br />
	/// 桁数を指定して切り捨てる。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// [param1]rounddownm[param2]
	///  param1：対象の数値
	///  param2：有効桁数
	/// </pre>
	/// </remarks>
	/// <create>2016/11/29</create>
	/// <update>2016/11/29</update>
	/// <version>0.0.0.1</version>
	public class FunctionRoundDownMFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'rounddownm'、引数の数は２
		/// </summary>
		public FunctionRoundDownMFactor() : base("rounddownm", 2) { }

		/// <summary>
		/// rounddownm処理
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
			stack.Push(factor0.RoundDownM(factor1));

			return true;
		}
	}
}
