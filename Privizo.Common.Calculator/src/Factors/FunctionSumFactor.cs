using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using System.Collections.Generic;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// 合計値処理ファンクションクラス。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// sum([param1]{,[param2]...})
	///  param1：1つめの数値
	/// </pre>
	/// </remarks>
	/// <create>2017/06/20</create>
	/// <update>2017/06/20</update>
	/// <version>0.0.0.1</version>
	public class FunctionSumFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は’sum’、いくつでも引数を指定可能。
		/// </summary>
		public FunctionSumFactor() : base("sum", -1) { }

		/// <summary>
		/// sumファンクション処理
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

			NumericFactor sumFactor = new BigDecimalFactor();
			foreach (Factor factor in factors)
			{
				if (factor is NumericFactor)
				{
					sumFactor = sumFactor.Add(factor as NumericFactor);
				}
			}
			// 取得したfactorの値を処理してスタックに返す。
			// ※この場合は、参照透過性を守るため、引数を変更せずに演算し、戻り値として返す。
			stack.Push(sumFactor);

			return true;
		}
	}
}
