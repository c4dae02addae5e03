using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Formulas;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// コード一式実行ファンクションクラス。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方：
	/// run({[param1][operator][param2]...})
	/// param1－n：一式
	/// </pre>
	/// </remarks>
	/// <create>2017/06/26</create>
	/// <update>2017/06/26</update>
	/// <version>0.0.0.1</version>
	public class FunctionRunFactor : Factor
	{
		/// <summary>
		/// コンストラクタ<br />
		/// factor名は'run'。
		/// </summary>
		public FunctionRunFactor() : base("run", -1) { }

		/// <summary>
		/// runファンクション処理
		/// </summary>
		/// <remarks>
		///「run」の処理として、最後の値だけを返せばいいので、
		///スタックからfactorを取り出し、List化したら
		///最後のやつだけスタックに積んで返す。
		/// </remarks>
		/// <param name="stack"></param>
		/// <param name="variables"></param>
		/// <param name="formulas"></param>
		/// <returns></returns>
		public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
		{
			// factorの引数をスタックから取得。
			// factorsがnullの場合、スタックからの取得に失敗したことを意味する。
			List<Factor> factors = GetFactors(stack);
			if (factors == null) { return false; }

			//スタックに積んで返す。
			stack.Push((factors.Count > 0) ? factors.Last() : new BoolFactor(true));

			return true;
		}
	}
}
