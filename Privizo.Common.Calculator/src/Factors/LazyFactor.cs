using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Calculator.Splitters;
using Privizo.Common.Calculator.Types;
using Privizo.Elements;
using Privizo.Elements.Bases;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// 遅延評価<br />
	/// "()"でくくられた部分で囲われたもののみ対象となる。
	/// </summary>
	/// <remarks>
	/// <pre>
	/// 使い方： ( param1 :param2 param3... )
	///		param1 - n :数式を分割した部分。（１つある）
	///		param2 - n :変数値が渡す部分。（n個。ない場合もあり）
	/// </pre>
	/// </remarks>
	/// <create>2016/08/23</create>
	/// <update>2016/08/23</update>
	/// <version>0.0.0.1</version>
	public class LazyFactor : Factor
	{
		/// <summary>パラメタ取得用プロパティ</summary>
		string Value { get; set; }
		/// <summary>パラメタ取得用プロパティ</summary>
		bool IgnoreUnknown { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public LazyFactor()
		{
			Value = "( )";
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="value">値</param>
		/// <param name="ignoreUnknown"></param>
		public LazyFactor(string value, bool ignoreUnknown = false)
		{
			Value = value ?? throw new ArgumentException();
			IgnoreUnknown = ignoreUnknown;
		}

		/// <summary>
		/// toString
		/// </summary>
		/// <returns>this.value</returns>
		public override string ToString()
		{
			return Value;
		}

		/// <summary>
		/// スタックにファクターをセットする。<br />
		/// ※LazyFactorについては実行対象ではないため、なにもせずにスタックにセットする。
		/// </summary>
		/// <param name="stack"></param>
		/// <param name="variables"></param>
		/// <param name="formulas"></param>
		/// <returns></returns>
		public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
		{
			if(stack == null) { throw new ArgumentException(); }

			stack.Push(this);

			return true;
		}

		/// <summary>
		/// 遅延評価を実行する
		/// </summary>
		/// <param name="variables"></param>
		/// <param name="formulas"></param>
		/// <returns></returns>
		public Factor EvalLazy(Dictionary<string, Factor> variables, FormulaSet formulas = null)
		{
			// 最外の"()"を剥がす。
			FormulaElement formulaElement = new FormulaElement(Value.Substring(2, Value.Length - 4));

			// LazyFactor内の要素（）を完全に逆ポーランドに分割（再帰）する。
			ReversePolishNotationFormulaSplitter lazyReversePolishNotationFormulaSplitter = new ReversePolishNotationFormulaSplitter(formulaElement);
			// 正規表現で逆ポーランド分割した式をListに格納する。
			List<string> resultList = lazyReversePolishNotationFormulaSplitter.FormulaSplitResult.FormulaParts.Select(x => x.Formula.Value).ToList();
			// 計算式算出用Factorに分割済みの逆ポーランド数式をセット
			Evaluator lazyFactorEvalFactor = new Evaluator(resultList);

			// スタックに計算後の値を取り出す（再帰）。
			return lazyFactorEvalFactor.Eval(variables, formulas);
		}
	}
}
