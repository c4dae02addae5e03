/*
 * Wraps a Deveel.Math BigDecimal in an immutable number class that business code can use much like
 * a built-in numeric type. Every constructor chains into the one that takes a BigDecimal and
 * rejects null, and the implicit conversions from .NET numbers go through those constructors. The
 * arithmetic operators apply a 32-significant-digit context and always return a new instance.
 * Equality and ordering re-parse both sides at that same precision, so 1.0 and 1.00 compare equal.
 * All static rounding helpers go through one private dispatcher to BigDecimalEx, and explicit
 * operators convert back to the built-in types.
 */
using Deveel.Math;
using Privizo.Common.Utility;
using System;
using System.Globalization;
using System.Linq;

namespace Privizo.Common.Calculator.Types
{
    /// <summary>
    /// 四則演算の計算誤差を発生させないクラス
    /// double 型の計算で 0.02 - 0.01 = 0.009999999999999 といった誤算がなくなる
    /// </summary>
    public class BigDecimalGm : IConvertible, IComparable, IComparable<BigDecimalGm>, IEquatable<BigDecimalGm>
    {
        /// <summary>
        /// The wrapped value; it is set once in the constructor and never reassigned, so every
        /// operator and rounding helper builds a new instance instead of changing this one.
        /// </summary>
        public readonly BigDecimal BaseValue;
        public BigDecimalGm() : this(BigDecimal.Zero) { }
        /// <summary>
        /// Every other constructor chains here, so this is the single place where a null BigDecimal
        /// is turned into an ArgumentException.
        /// </summary>
        public BigDecimalGm(BigDecimal value)
        {
            BaseValue = value ?? throw new ArgumentException();
        }
        public BigDecimalGm(bool num) : this(num == true ? BigDecimal.One : BigDecimal.Zero) { }
        /// <summary>
        /// Int values are built under the 32-digit context, while the long and ulong overloads
        /// below use no context at all.
        /// </summary>
        public BigDecimalGm(int num) : this(new BigDecimal(num, new MathContext(MaxNumOfDigits))) { }
        public BigDecimalGm(long num) : this(new BigDecimal(num)) { }
        /// <summary>
        /// A uint reaches BigDecimal through a double; a double holds every uint exactly, so no
        /// digits are lost on the way.
        /// </summary>
        public BigDecimalGm(uint num) : this(new BigDecimal((double)num)) { }
        public BigDecimalGm(ulong num) : this(new BigDecimal(num)) { }
        /// <summary>
        /// Parsing the float's string form keeps the short decimal the user sees, so 0.1f becomes
        /// 0.1 rather than the longer binary expansion that a direct conversion would give.
        /// </summary>
        public BigDecimalGm(float num) : this(BigDecimal.Parse(num.ToString(), new MathContext(MaxNumOfDigits))) { }
        /// <summary>
        /// NaN and infinities are first replaced with 0 by InitDouble, then the double is parsed
        /// from its string form, so 0.1 is stored as exactly 0.1.
        /// </summary>
        public BigDecimalGm(double num) : this(BigDecimal.Parse(InitDouble(num).ToString(), new MathContext(MaxNumOfDigits))) { }
        
        /// <summary>
        /// Maps values with no decimal form to zero, so the double constructor never passes "NaN"
        /// or "Infinity" text to the parser.
        /// </summary>
        static double InitDouble(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0;
            }
            return value;
        }

        /// <summary>
        /// Goes through Init, so trailing fractional zeros are dropped: 1.50m becomes the string
        /// "1.50" and is stored as 1.5.
        /// </summary>
        public BigDecimalGm(decimal num) : this(Init(num.ToString(CultureInfo.InvariantCulture))) { }

        public BigDecimalGm(BigDecimalGm num) : this(num.BaseValue) { }

        public BigDecimalGm(string str) : this(Init(str)) { }

        /// <summary>
        /// Turns text into a BigDecimal under the 32-digit context. Text that cannot be parsed
        /// yields zero rather than throwing.
        /// </summary>
        static BigDecimal Init(string value)
        {
            // Trimming only happens when there is exactly one decimal point, because trimming
            // "100" would drop real zeros. "2.500" becomes "2.5" and "3.000" becomes "3", while
            // "100" is left as it is.
            if (value.Where(x => x == '.').Count() == 1)
            {
                value = value.TrimEnd('0').TrimEnd('.');
            }

            BigDecimal bd;
            // A failed parse quietly becomes zero, so a caller cannot tell bad text from a real
            // "0".
            if (BigDecimal.TryParse(value, new MathContext(MaxNumOfDigits), out bd) == false)
            {
                bd = 0;
            }
            return bd;
        }
        /// <summary>
        /// 有効な桁数の最大値
        /// </summary>
        public const int MaxNumOfDigits = 32;

        #region プロパティ

        /// <summary>
        /// 値が 1 の場合 True
        /// </summary>
        public bool IsOne
        {
            // CompareTo ignores scale, so 1.00 also counts as one.
            get
            {
                return this.BaseValue.CompareTo(BigDecimal.One) == 0;
            }
        }

        /// <summary>
        /// 値が 0 の場合 True
        /// </summary>
        public bool IsZero
        {
            // Compares by value, so 0.000 also counts as zero.
            get
            {
                return this.BaseValue.CompareTo(BigDecimal.Zero) == 0;
            }
        }

        /// <summary>
        /// 符号（プラスの場合は 1、マイナスの場合は -1、0 の場合は 0）
        /// </summary>
        public int Sign
        {
            get
            {
                // Taken straight from the wrapped value: 1, -1 or 0.
                return this.BaseValue.Sign;
            }
        }

        #endregion

        #region 埋め込みプロパティ

        /// <summary>
        /// Shared read-only instances; since instances are never changed, handing out the same
        /// object everywhere is harmless.
        /// </summary>
        public static readonly BigDecimalGm MinusOne = new BigDecimalGm(-BigDecimal.One);

        public static readonly BigDecimalGm Zero = new BigDecimalGm(BigDecimal.Zero);

        public static readonly BigDecimalGm One = new BigDecimalGm(BigDecimal.One);

        #endregion

        #region インスタンスメソッド(Object)

        /// <summary>
        /// 値を文字列に
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // ToPlainString writes the value without exponent notation, so a value held as 1E+3
            // prints as 1000.
            return this.BaseValue.ToPlainString();
        }

        /// <summary>
        /// Compares numeric value after both sides are re-parsed at 32 digits. Scale does not
        /// matter, so 2.50 equals 2.5.
        /// </summary>
        public bool Equals(BigDecimalGm other)
        {
            if (ParseBigDecimal(this).CompareTo(ParseBigDecimal(other)) == 0)
            {
                return true;
            }
            return false;
        }

        //  //  //──────────────────────────────────────
        /// <summary>
		/// 等価比較
		/// </summary>
		/// <param name="obj">BigDecimal</param>
		/// <returns>等価比較結果</returns>
		//  //  //──────────────────────────────────────
		public override bool Equals(System.Object obj)
        {
            // A null argument is never equal.
            if (obj == null)
            {
                return false;
            }

            // obj is typed as object, so this is a reference comparison and not the overloaded
            // operator. It only short-circuits the case where both sides are the same instance.
            if (this == obj)
            {
                return true;
            }

            // Requires the exact same runtime type, so a subclass instance is never equal to a
            // base instance, even when the values match.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            else
            {
                return Equals((BigDecimalGm)obj);
            }
        }

        /// <summary>
        /// Hashes the value that Equals compares, read back through Init, which drops the
        /// fraction's trailing zeros, so 2.50 and 2.5 hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Init(ParseBigDecimal(this).ToPlainString()).GetHashCode();
        }

        #endregion

        #region IComparable の実装

        //  //  //──────────────────────────────────────
		/// <summary>
		/// 比較結果を返す（インスタンスメソッド版）
		/// </summary>
		/// <param name="obj">比較オブジェクト</param>
		/// <returns>比較結果</returns>
		//  //  //──────────────────────────────────────
		public int CompareTo(object obj)
        {
            // Any argument whose ToString parses as a number is accepted, including strings,
            // built-in numbers and other BigDecimalGm instances. Anything else throws
            // ArgumentException.
            BigDecimal bd;
            if (BigDecimal.TryParse(obj.ToString(), out bd) == false)
            {
                throw new ArgumentException(string.Format("数値として扱えない値が指定されました。値 = {0}", obj));
            }
            return ParseBigDecimal(this).CompareTo(bd);
        }

        /// <summary>
        /// Same value comparison as Equals, so 2.50 and 2.5 give 0.
        /// </summary>
        public int CompareTo(BigDecimalGm other)
        {
            return ParseBigDecimal(this).CompareTo(ParseBigDecimal(other));
        }

        #endregion

        #region 計算メソッド

        /// <summary>
        /// 平方根の算出
        /// </summary>
        /// <returns></returns>
        public BigDecimalGm Sqrt()
        {
            // Passes MaxNumOfDigits as the digit count for BigDecimalEx.Sqrt, so the root is
            // limited to the same 32 digits as the other operators.
            return new BigDecimalGm(BigDecimalEx.Sqrt(this.BaseValue, BigDecimalGm.MaxNumOfDigits));
        }

        #endregion

        #region 演算子オーバーロード

        /// <summary>
        /// Each binary operator rounds its result to 32 significant digits. Division needs this
        /// context so that non-terminating quotients have a limit: 1/3 gives 0.333… with 32 threes.
        /// </summary>
        public static BigDecimalGm operator +(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            return new BigDecimalGm(bd1.BaseValue.Add(bd2.BaseValue, new MathContext(MaxNumOfDigits)));
        }
        public static BigDecimalGm operator -(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            return new BigDecimalGm(bd1.BaseValue.Subtract(bd2.BaseValue, new MathContext(MaxNumOfDigits)));
        }
        /// <summary>
        /// Negation uses no context, so the digits are kept exactly as they are.
        /// </summary>
        public static BigDecimalGm operator -(BigDecimalGm bd1)
        {
            return new BigDecimalGm(bd1.BaseValue.Negate());
        }
        public static BigDecimalGm operator *(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            return new BigDecimalGm(bd1.BaseValue.Multiply(bd2.BaseValue, new MathContext(MaxNumOfDigits)));
        }
        public static BigDecimalGm operator /(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            return new BigDecimalGm(bd1.BaseValue.Divide(bd2.BaseValue, new MathContext(MaxNumOfDigits)));
        }

        /// <summary>
        /// With a null operand, == and != tell whether both are null; the ordering operators
        /// return false, before any value is compared.
        /// </summary>
        public static bool operator ==(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            if ((object)bd1 == null || (object)bd2 == null)
            {
                return (object)bd1 == (object)bd2;
            }
            return ParseBigDecimal(bd1).CompareTo(ParseBigDecimal(bd2)) == 0;
        }
        public static bool operator !=(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            if ((object)bd1 == null || (object)bd2 == null)
            {
                return (object)bd1 != (object)bd2;
            }
            return ParseBigDecimal(bd1).CompareTo(ParseBigDecimal(bd2)) != 0;
        }
        public static bool operator <(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            if ((object)bd1 == null || (object)bd2 == null)
            {
                return false;
            }
            return ParseBigDecimal(bd1).CompareTo(ParseBigDecimal(bd2)) < 0;
        }
        public static bool operator >=(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            if ((object)bd1 == null || (object)bd2 == null)
            {
                return false;
            }
            return ParseBigDecimal(bd1).CompareTo(ParseBigDecimal(bd2)) >= 0;
        }
        public static bool operator >(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            if ((object)bd1 == null || (object)bd2 == null)
            {
                return false;
            }
            return ParseBigDecimal(bd1).CompareTo(ParseBigDecimal(bd2)) > 0;
        }
        public static bool operator <=(BigDecimalGm bd1, BigDecimalGm bd2)
        {
            if ((object)bd1 == null || (object)bd2 == null)
            {
                return false;
            }
            return ParseBigDecimal(bd1).CompareTo(ParseBigDecimal(bd2)) <= 0;
        }

        /// <summary>
        /// Round-trips the value through its plain string under the 32-digit context. Every
        /// comparison therefore happens on values rounded to 32 significant digits, and two values
        /// that differ only beyond that point compare equal.
        /// </summary>
        private static BigDecimal ParseBigDecimal(BigDecimalGm val)
        {
            return BigDecimal.Parse(val.BaseValue.ToPlainString(), new MathContext(MaxNumOfDigits));
        }

        #endregion

        #region 静的フィールド/関数

        #region 丸め

        /// <summary>
        /// 丸めメソッドを呼び出し
        /// </summary>
        /// <param name="value"></param>
        /// <param name="scale"></param>
        /// <param name="rType"></param>
        /// <param name="isPositiveDirection"></param>
        /// <param name="methodName"></param>
        /// <returns></returns>
        private static BigDecimal ExecRound(BigDecimal value, int scale, BigDecimalEx.TypeRound rType, Boolean isPositiveDirection, string methodName)
        {
            // Single point where every rounding helper reaches BigDecimalEx.Round. scale is the
            // digit position handed through unchanged, and the direction flag is the only thing
            // that separates each M variant from its plain partner.
            return BigDecimalEx.Round(value, scale, rType, isPositiveDirection);
        }

        /// <summary>
        /// 四捨五入
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="roundingDigit"></param>
        /// <returns></returns>
        public static BigDecimalGm Round(BigDecimalGm bd, int roundingDigit)
        {
            // Half-up rounding at roundingDigit, passing true for the direction flag.
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.SISYA_GONYU, true, "Round()"));
        }
        /// <summary>
        /// 四捨五入(正負を戻す)
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="roundingDigit"></param>
        /// <returns></returns>
        public static BigDecimalGm RoundM(BigDecimalGm bd, int roundingDigit)
        {
            // Same rounding type as Round, but passes false for the direction flag.
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.SISYA_GONYU, false, "RoundM()"));
        }

        public static BigDecimalGm Round56(BigDecimalGm bd, int roundingDigit)
        {
            // Uses the GOSYA_ROKUNYU rounding type with the direction flag set to true. Round56M
            // below differs only in passing false.
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.GOSYA_ROKUNYU, true, "Round56()"));
        }

        public static BigDecimalGm Round56M(BigDecimalGm bd, int roundingDigit)
        {
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.GOSYA_ROKUNYU, false, "Round56M()"));
        }

        /// <summary>
        /// 切り捨て
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="roundingDigit"></param>
        /// <returns></returns>
        public static BigDecimalGm RoundDown(BigDecimalGm bd, int roundingDigit)
        {
            // Truncation at roundingDigit, passing true for the direction flag.
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.KIRISUTE, true, "RoundDown()"));
        }
        /// <summary>
        /// 切り捨て(正負を戻す)
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="roundingDigit"></param>
        /// <returns></returns>
        public static BigDecimalGm RoundDownM(BigDecimalGm bd, int roundingDigit)
        {
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.KIRISUTE, false, "RoundDownM()"));
        }

        /// <summary>
        /// 切り上げ
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="roundingDigit"></param>
        /// <returns></returns>
        public static BigDecimalGm RoundUp(BigDecimalGm bd, int roundingDigit)
        {
            // Round-up at roundingDigit, passing true for the direction flag; RoundUpM passes
            // false.
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.KIRIAGE, true, "RoundUp()"));
        }
        /// <summary>
        /// 切り上げ(正負を戻す)
        /// </summary>
        /// <param name="bd"></param>
        /// <param name="roundingDigit"></param>
        /// <returns></returns>
        public static BigDecimalGm RoundUpM(BigDecimalGm bd, int roundingDigit)
        {
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.KIRIAGE, false, "RoundUpM()"));
        }
        public static BigDecimalGm RoundJIS(BigDecimalGm bd, int roundingDigit)
        {
            // Uses the JIS rounding type. There is no M variant, so the direction flag is always
            // true here.
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.JIS, true, "RoundJIS()"));
        }
        public static BigDecimalGm LeftRoundJIS(BigDecimalGm bd, int leftDigits)
        {
            // Precision minus Scale is the count of integer digits. For 12345.678 (precision 8,
            // scale 3) that is 5, and with leftDigits 2 the scale passed on is -(5-2) = -3.
            // Rounding then happens at the thousands place, so two leading digits remain.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.JIS, true, "LeftRoundJIS()"));
        }

        public static BigDecimalGm LeftRoundDown(BigDecimalGm bd, int leftDigits)
        {
            // Same left-digit arithmetic as LeftRoundJIS: 12345.678 with leftDigits 2 is truncated
            // at scale -3.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.KIRISUTE, true, "LeftRoundDown()"));
        }

        public static BigDecimalGm LeftRoundDownM(BigDecimalGm bd, int leftDigits)
        {
            // Same scale as LeftRoundDown, but the direction flag is false.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.KIRISUTE, false, "LeftRoundDownM()"));
        }

        public static BigDecimalGm LeftRoundUp(BigDecimalGm bd, int leftDigits)
        {
            // Same left-digit arithmetic, using the round-up type with the direction flag true.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.KIRIAGE, true, "LeftRoundUp()"));
        }

        public static BigDecimalGm LeftRoundUpM(BigDecimalGm bd, int leftDigits)
        {
            // Same scale as LeftRoundUp, with the direction flag false.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.KIRIAGE, false, "LeftRoundUpM()"));
        }

        public static BigDecimalGm LeftRound(BigDecimalGm bd, int leftDigits)
        {
            // Same left-digit arithmetic, using the half-up type. With leftDigits equal to the
            // integer digit count, the scale is 0.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.SISYA_GONYU, true, "LeftRound()"));
        }

        public static BigDecimalGm LeftRoundM(BigDecimalGm bd, int leftDigits)
        {
            // Same scale as LeftRound, with the direction flag false.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.SISYA_GONYU, false, "LeftRoundM()"));
        }

        public static BigDecimalGm LeftRound56(BigDecimalGm bd, int leftDigits)
        {
            // Same left-digit arithmetic, using the GOSYA_ROKUNYU type with the direction flag
            // true.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.GOSYA_ROKUNYU, true, "LeftRound56()"));
        }

        public static BigDecimalGm LeftRound56M(BigDecimalGm bd, int leftDigits)
        {
            // Same scale as LeftRound56, with the direction flag false.
            var roundingDigit = -(bd.BaseValue.Precision - bd.BaseValue.Scale - leftDigits);
            return new BigDecimalGm(ExecRound(bd.BaseValue, roundingDigit, BigDecimalEx.TypeRound.GOSYA_ROKUNYU, false, "LeftRound56M()"));
        }

        #endregion

        #region Upcast演算子

        public static explicit operator Byte(BigDecimalGm bd)
        {
            // Byte, SByte and Int16 all go through the Int32 operator first, then narrow that int
            // with a plain cast.
            return (Byte)(int)bd;
        }
        public static explicit operator SByte(BigDecimalGm bd)
        {
            return (SByte)(int)bd;
        }
        public static explicit operator Int16(BigDecimalGm bd)
        {
            return (Int16)(int)bd;
        }
        public static explicit operator Int32(BigDecimalGm bd)
        {
            // Zero short-circuits to a literal 0 before the library conversion is called; the
            // other numeric operators below follow the same pattern.
            if (bd.BaseValue.IsZero)
            {
                return 0;
            }
            return bd.BaseValue.ToInt32();
        }
        public static explicit operator Int64(BigDecimalGm bd)
        {
            if (bd.BaseValue.IsZero)
            {
                return 0;
            }
            return bd.BaseValue.ToInt64();
        }
        public static explicit operator UInt32(BigDecimalGm bd)
        {
            if (bd.BaseValue.IsZero)
            {
                return 0;
            }
            return (uint)Math.Abs(bd.BaseValue.ToInt64());
        }
        public static explicit operator UInt64(BigDecimalGm bd)
        {
            if (bd.BaseValue.IsZero)
            {
                return 0;
            }
            return (ulong)Math.Abs(bd.BaseValue.ToInt64());
        }
        public static explicit operator BigInteger(BigDecimalGm bd)
        {
            if (bd.BaseValue.IsZero)
            {
                return 0;
            }
            return bd.BaseValue.ToBigInteger();
        }
        public static explicit operator float(BigDecimalGm bd)
        {
            if (bd.BaseValue.IsZero)
            {
                return 0.0f;
            }
            // A float is reached through decimal rather than directly from BigDecimal.
            return (float)bd.BaseValue.ToDecimal();
        }
        public static explicit operator double(BigDecimalGm bd)
        {
            if (bd.BaseValue.IsZero)
            {
                return 0.0D;
            }

            return bd.BaseValue.ToDouble();
        }
        public static explicit operator decimal(BigDecimalGm bd)
        {
            if (bd.BaseValue.IsZero)
            {
                return 0.0M;
            }
            // Non-zero values go through Utility.RoundToDecimal and do not convert on their own.
            return Utility.Utility.RoundToDecimal(bd);
        }
        public static explicit operator Boolean(BigDecimalGm bd)
        {
            // True only when the value equals exactly one, so 2 and -1 both give false.
            return bd.BaseValue.CompareTo(BigDecimal.One) == 0;
        }

        #endregion

        #region Downcast演算子

        /// <summary>
        /// Byte, SByte, Int16 and UInt16 have no constructor of their own. Overload resolution
        /// widens them to int, so they use the 32-digit int constructor.
        /// </summary>
        public static implicit operator BigDecimalGm(Byte value)
        {
            return new BigDecimalGm(value);
        }
        public static implicit operator BigDecimalGm(SByte value)
        {
            return new BigDecimalGm(value);
        }
        public static implicit operator BigDecimalGm(Int16 value)
        {
            return new BigDecimalGm(value);
        }
        public static implicit operator BigDecimalGm(Int32 value)
        {
            return new BigDecimalGm(value);
        }
        public static implicit operator BigDecimalGm(Int64 value)
        {
            return new BigDecimalGm(value);
        }
        public static implicit operator BigDecimalGm(UInt16 value)
        {
            return new BigDecimalGm(value);
        }
        public static implicit operator BigDecimalGm(UInt32 value)
        {
            return new BigDecimalGm(value);
        }
        public static implicit operator BigDecimalGm(UInt64 value)
        {
            return new BigDecimalGm(value);
        }
        /// <summary>
        /// Uses the float constructor, which goes through the float's string form.
        /// </summary>
        public static implicit operator BigDecimalGm(float value)
        {
            return new BigDecimalGm(value);
        }
        /// <summary>
        /// Uses the double constructor, so NaN and infinities become zero here too.
        /// </summary>
        public static implicit operator BigDecimalGm(double value)
        {
            return new BigDecimalGm(value);
        }
        /// <summary>
        /// Uses the decimal constructor, which trims trailing fractional zeros through Init.
        /// </summary>
        public static implicit operator BigDecimalGm(decimal value)
        {
            return new BigDecimalGm(value);
        }

        #endregion

        #endregion

        /// <summary>
        /// Restricted to value types. The target type is passed to the explicit IConvertible.ToType
        /// with a null format provider.
        /// </summary>
        public T ToType<T>()
            where T : struct
        {
            return (T)((IConvertible)this).ToType(typeof(T), null);
        }

        #region IConvertible の実装

        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            // Hands the conversion to Convert.ChangeType, which calls the members below for the
            // built-in types; any other type would come back here, so it is refused first. A null
            // result becomes InvalidCastException.
            if (Type.GetTypeCode(conversionType) == TypeCode.Object && !conversionType.IsInstanceOfType(this))
            {
                throw new InvalidCastException($"Cannot cast BigDecimal to {conversionType}");
            }
            return Convert.ChangeType(this, conversionType) ?? throw new InvalidCastException();
        }
        TypeCode IConvertible.GetTypeCode()
        {
            // Reports Object rather than a numeric TypeCode.
            return TypeCode.Object;
        }
        Boolean IConvertible.ToBoolean(IFormatProvider provider)
        {
            return (Boolean)this;
        }
        Byte IConvertible.ToByte(IFormatProvider provider)
        {
            return (Byte)this;
        }
        Char IConvertible.ToChar(IFormatProvider provider)
        {
            // Char and DateTime have no numeric meaning here, so both always throw
            // InvalidCastException.
            throw new InvalidCastException("Cannot cast BigDecimal to Char");
        }
        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new InvalidCastException("Cannot cast BigDecimal to DateTime");
        }
        Decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            return (Decimal)this;
        }
        Double IConvertible.ToDouble(IFormatProvider provider)
        {
            return (Double)this;
        }
        Int16 IConvertible.ToInt16(IFormatProvider provider)
        {
            return (Int16)this;
        }
        Int32 IConvertible.ToInt32(IFormatProvider provider)
        {
            return (Int32)this;
        }
        Int64 IConvertible.ToInt64(IFormatProvider provider)
        {
            return (Int64)this;
        }
        SByte IConvertible.ToSByte(IFormatProvider provider)
        {
            return (SByte)this;
        }
        Single IConvertible.ToSingle(IFormatProvider provider)
        {
            return (Single)this;
        }
        String IConvertible.ToString(IFormatProvider provider)
        {
            // Ignores the provider argument: the plain digits, which do not depend on culture.
            return this.ToString();
        }
        UInt16 IConvertible.ToUInt16(IFormatProvider provider)
        {
            return (UInt16)(int)this;
        }
        UInt32 IConvertible.ToUInt32(IFormatProvider provider)
        {
            return (UInt32)this;
        }
        UInt64 IConvertible.ToUInt64(IFormatProvider provider)
        {
            return (UInt64)this;
        }
        #endregion

    }
}
