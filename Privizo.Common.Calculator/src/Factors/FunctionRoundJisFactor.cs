using System.Collections.Generic;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// roundjis処理クラス。<br />
	/// 桁数を指定してJIS丸めする。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// [param1]roundjis[param2]
	///  param1：対象の数値
	///  param2：四捨五入桁数
	/// </pre>
	/// </remarks>
	/// <create>2016/11/30</create>
	/// <update>2016/11/30</update>
	/// <version>0.0.0.1</version>
	public class FunctionRoundJISFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'roundjis'、引数の数は２
		/// </summary>
		public FunctionRoundJISFactor() : base("roundjis", 2)
		{
		}

		/// <summary>
		/// roundjis処理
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

			NumericFactor factor0 = factors[0] as NumericFactor;
			NumericFactor factor1 = factors[1] as NumericFactor;
			if (factor0 == null || factor1 == null) { return false; }
			// 取得したfactorの値を処理してスタックに返す。
			stack.Push(factor0.RoundJIS(factor1));

			return true;
		}
	}
}
