using System.Collections.Generic;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// OR論理演算ファンクションクラス<br />
	/// pl1 || ... || pln　によって、論理演算ORをファンクションとして定義する。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// or[param1 || ... || paramn]
	///  param1－n：論理式
	/// </pre>
	/// </remarks>
	/// <create>2016/12/26</create>
	/// <update>2016/12/26</update>
	/// <version>0.0.0.1</version>
	public class FunctionOrFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は’or’、いくつでも引数を指定可能。
		/// </summary>
		public FunctionOrFactor() : base("or", -1) { }

		/// <summary>
		/// orファンクション処理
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

			// ||論理演算
			BoolFactor resultBool = new BoolFactor(false);

			foreach (Factor factor in factors)
			{
				if (factor is NumericFactor)
				{
					resultBool = ((NumericFactor)resultBool).Or(factor as NumericFactor);
					if(resultBool.ToBool())
					{
						break;
					}
				}
			}

			stack.Push(resultBool);

			return true;
		}
	}
}
