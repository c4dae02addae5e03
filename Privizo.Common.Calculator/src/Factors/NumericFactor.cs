using System;
using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Calculator.Types;

namespace Privizo.Common.Calculator.Factors
{
	/// <summary>
	/// 数値ファンクタ
	/// </summary>
	public abstract class NumericFactor : Factor
	{
		/// <summary>
		/// BigDecimalからの生成
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		protected abstract NumericFactor Create(BigDecimalGm value);

		/// <summary>
		/// BigDecimalへの変換
		/// </summary>
		/// <returns></returns>
		public abstract BigDecimalGm ToBigDecimal();

		/// <summary>
		/// decimalへの変換
		/// </summary>
		/// <returns></returns>
		public abstract override decimal ToDecimal();

		/// <summary>
		/// doubleへの変換
		/// </summary>
		/// <returns></returns>
		public abstract double ToDouble();

		/// <summary>
		/// intへの変換
		/// </summary>
		/// <returns></returns>
		public abstract override int ToInt();

		/// <summary>
		/// boolへの変換
		/// </summary>
		/// <returns></returns>
		public abstract override bool ToBool();

		/// <summary>
		/// 四捨五入を実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor Round(NumericFactor value);

		/// <summary>
		/// 四捨五入（上限をかける）を実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor RoundM(NumericFactor value);

		/// <summary>
		/// 切り上げを実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor RoundUp(NumericFactor value);

		/// <summary>
		/// 切り上げ（上限をかける）を実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor RoundUpM(NumericFactor value);

		/// <summary>
		/// 五六捨めを実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor Round56(NumericFactor value);

		/// <summary>
		/// 五六捨め（上限をかける）を実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor Round56M(NumericFactor value);

		/// <summary>
		/// 切り捨てを実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor RoundDown(NumericFactor value);

		/// <summary>
		/// 切り捨て（上限をかける）を実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor RoundDownM(NumericFactor value);

		/// <summary>
		/// JIS丸め処理を実行する
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor RoundJIS(NumericFactor value);

		/// <summary>
		/// 左からの数値の対象桁をJIS丸め処理
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRoundJIS(NumericFactor value);

		/// <summary>
		/// 指定された桁数で切り上げを実行する。
		/// </summary>
		/// <param name="leftDigits"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRoundUp(NumericFactor leftDigits);

		/// <summary>
		/// 指定された桁数で切り捨てを実行する。
		/// </summary>
		/// <param name="leftDigits"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRoundDown(NumericFactor leftDigits);

		/// <summary>
		/// 指定された桁数で四捨五入を実行する。
		/// </summary>
		/// <param name="leftDigits"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRound(NumericFactor leftDigits);

		/// <summary>
		/// 指定された桁数で五六捨めを実行する。
		/// </summary>
		/// <param name="leftDigits"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRound56(NumericFactor leftDigits);

		/// <summary>
		/// 指定された桁数で切り捨て（上限をかける）を実行する。
		/// </summary>
		/// <param name="leftDigits"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRoundDownM(NumericFactor leftDigits);

		/// <summary>
		/// 指定された桁数で切り上げ（上限をかける）を実行する。
		/// </summary>
		/// <param name="leftDigits"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRoundUpM(NumericFactor leftDigits);

		/// <summary>
		/// 指定された桁数で四捨五入（上限をかける）を実行する。
		/// </summary>
		/// <param name="leftDigits"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRoundM(NumericFactor leftDigits);

		/// <summary>
		/// 指定された桁数で五六捨め（上限をかける）を実行する。
		/// </summary>
		/// <param name="leftDigits"></param>
		/// <returns></returns>
		public abstract NumericFactor LeftRound56M(NumericFactor leftDigits);

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="value"></param>
		protected NumericFactor(object value)
		{
			BaseValue = value ?? throw new ArgumentException();
		}

		/// <summary>
		/// ベースとなる型で保持する。
		/// </summary>
		public object BaseValue { get; }

		/// <summary>
		/// スタックにファクターをセットする。
		/// </summary>
		/// <param name="stack"></param>
		/// <param name="variables"></param>
		/// <returns></returns>
		public override bool Eval(Stack<Factor> stack, System.Collections.Generic.Dictionary<string, Factor> variables, FormulaSet formulas = null)
		{
			stack.Push(this);

			return true;
		}

		/// <summary>
		/// マイナス値を返す
		/// </summary>
		/// <returns></returns>
		public NumericFactor Minus()
		{
			return Create(-ToBigDecimal());
		}

		/// <summary>
		/// プラス値を返す
		/// </summary>
		/// <returns></returns>
		public NumericFactor Plus()
		{
			return Create(ToBigDecimal());
		}

		/// <summary>
		/// 加算値を返す
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public NumericFactor Add(NumericFactor val)
		{
			if (val == null) { throw new ArgumentException(); }

			return Create(ToBigDecimal() + val.ToBigDecimal());
		}

		/// <summary>
		/// 減算値を返す
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public NumericFactor Sub(NumericFactor val)
		{
			if (val == null) { throw new ArgumentException(); }

			return Create(ToBigDecimal() - val.ToBigDecimal());
		}

		/// <summary>
		/// 乗算値を返す
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public NumericFactor Multi(NumericFactor val)
		{
			if (val == null) { throw new ArgumentException(); }

			return Create(ToBigDecimal() * val.ToBigDecimal());
		}

		/// <summary>
		/// 除算値を返す
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public NumericFactor Div(NumericFactor val)
		{
			if (val == null) { throw new ArgumentException(); }

			return Create(ToBigDecimal() / val.ToBigDecimal());
		}

		/// <summary>
		/// べき乗値を返す
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public NumericFactor Exp(NumericFactor val)
		{
			if(val == null) { throw new ArgumentException(); }

			return Create((BigDecimalGm)Math.Pow(ToDouble(), val.ToDouble()));
		}

		/// <summary>
		/// 等値比較
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual BoolFactor Eq(NumericFactor value)
		{
			if (value == null) { throw new ArgumentException(); }

			return new BoolFactor(ToBigDecimal().Equals(value.ToBigDecimal()));
		}

		/// <summary>
		/// 非等値比較
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual BoolFactor Ne(NumericFactor value)
		{
			if (value == null) { throw new ArgumentException(); }

			return new BoolFactor(!ToBigDecimal().Equals(value.ToBigDecimal()));
		}

		/// <summary>
		/// より小の大小比較。
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual BoolFactor Lt(NumericFactor value)
		{
			if (value == null) { throw new ArgumentException(); }

			return new BoolFactor(ToBigDecimal() < value.ToBigDecimal());
		}

		/// <summary>
		/// より小か等しいの大小比較。
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual BoolFactor Le(NumericFactor value)
		{
			if (value == null) { throw new ArgumentException(); }

			return new BoolFactor(ToBigDecimal() <= value.ToBigDecimal());
		}

		/// <summary>
		/// より大の大小比較。
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual BoolFactor Gt(NumericFactor value)
		{
			if (value == null) { throw new ArgumentException(); }

			return new BoolFactor(ToBigDecimal() > value.ToBigDecimal());
		}

		/// <summary>
		/// より大か等しいの大小比較。
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual BoolFactor Ge(NumericFactor value)
		{
			if (value == null) { throw new ArgumentException(); }

			return new BoolFactor(ToBigDecimal() >= value.ToBigDecimal());
		}

		/// <summary>
		/// AND演算を返す。
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual BoolFactor And(NumericFactor value)
		{
			if (value == null) { throw new ArgumentException(); }

			return new BoolFactor(ToBool() && value.ToBool());
		}

		/// <summary>
		/// OR演算を返す。
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual BoolFactor Or(NumericFactor value)
		{
			return new BoolFactor(ToBool() || value.ToBool());
		}

		/// <summary>
		/// NOT演算を返す。
		/// </summary>
		/// <returns></returns>
		public virtual BoolFactor Not()
		{
			return new BoolFactor(!ToBool());
		}

		/// <summary>
		/// Sin演算を行う。
		/// </summary>
		/// <returns></returns>
		public BigDecimalFactor Sin()
		{
			return new BigDecimalFactor(Math.Sin(ToDouble()));
		}

		/// <summary>
		/// Cos演算を行う。
		/// </summary>
		/// <returns></returns>
		public BigDecimalFactor Cos()
		{
			return new BigDecimalFactor(Math.Cos(ToDouble()));
		}

		/// <summary>
		/// Tan演算を行う。
		/// </summary>
		/// <returns></returns>
		public BigDecimalFactor Tan()
		{
			return new BigDecimalFactor(Math.Tan(ToDouble()));
		}

		/// <summary>
		/// Sqrt演算を行う。
		/// </summary>
		/// <returns></returns>
		public BigDecimalFactor Sqrt()
		{
			return new BigDecimalFactor(ToBigDecimal().Sqrt());
		}

		/// <summary>
		/// Log10演算を行う。
		/// </summary>
		/// <returns></returns>
		public BigDecimalFactor Log10()
		{
			return new BigDecimalFactor(Math.Log10(ToDouble()));
		}

		/// <summary>
		/// Log演算を行う。
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public BigDecimalFactor Log(NumericFactor o)
		{
			return new BigDecimalFactor(Math.Log(ToDouble(), o.ToDouble()));
		}

		/// <summary>
		/// Ln演算を行う。
		/// </summary>
		/// <returns></returns>
		public BigDecimalFactor Ln()
		{
			return new BigDecimalFactor(Math.Log(ToDouble()));
		}
	}
}
