using System;
using System.Collections.Generic;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// leftroundup処理クラス。<br />
	/// 有効桁数を指定して左切り上げする。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// [param1]leftroundup[param2]
	///  param1：対象の数値
	///  param2：有効桁数
	/// </pre>
	/// </remarks>
	/// <create>2016/11/29</create>
	/// <update>2016/11/29</update>
	/// <version>0.0.0.1</version>
	public class FunctionLeftRoundUpFactor: Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'leftroundup'、引数の数は２
		/// </summary>
		public FunctionLeftRoundUpFactor() : base("leftroundup", 2)
		{
		}

		/// <summary>
		/// leftroundup処理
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
			if (factors == null)
			{
				throw new Exception("FunctionLeftRoundUpFactor.Eval()で致命的なエラー発生。");
			}

			NumericFactor factor0 = (NumericFactor)factors[0];
			NumericFactor factor1 = (NumericFactor)factors[1];
			// 取得したfactorの値を処理してスタックに返す。
			NumericFactor resultFactor = factor0.LeftRoundUp(factor1);
			stack.Push(resultFactor);

			return true;
		}
	}
}
