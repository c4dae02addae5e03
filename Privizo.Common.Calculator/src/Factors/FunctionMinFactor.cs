using System;
using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// 最小値処理ファンクションクラス。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// min([param1]{,[param2]...})
	///  param1：1つめの数値
	/// </pre>
	/// </remarks>
	/// <create>2017/06/20</create>
	/// <update>2017/06/20</update>
	/// <version>0.0.0.1</version>
	public class FunctionMinFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は’min’、いくつでも引数を指定可能。
		/// </summary>
		public FunctionMinFactor() : base("min", -1) { }

		/// <summary>
		/// minファンクション処理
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
			if (factors.Count == 0) { throw new InvalidOperationException(); }

			NumericFactor minFactor = factors[0] as NumericFactor;
			foreach (Factor factor in factors)
			{
				if ((factor is NumericFactor) && (minFactor.Gt(factor as NumericFactor)).ToBool())
				{
					minFactor = factor as NumericFactor;
				}
			}
			// 取得したfactorの値を処理してスタックに返す。
			stack.Push(minFactor);

			return true;
		}
	}
}
