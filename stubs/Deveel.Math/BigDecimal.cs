// Stand-in for the Deveel.Math library (not served): an immutable decimal number with Java-style
// semantics, held as an unscaled System.Numerics.BigInteger and a scale (value = unscaled × 10^-scale).
// Add, subtract and multiply are exact unless a MathContext is given; a context rounds the result to
// its precision in significant digits. Only the members that 009 calls are here.
using System;
using System.Globalization;
using System.Text;
using Int = System.Numerics.BigInteger;

namespace Deveel.Math
{
    public sealed class BigDecimal : IComparable<BigDecimal>
    {
        public static readonly BigDecimal Zero = new BigDecimal(Int.Zero, 0);
        public static readonly BigDecimal One = new BigDecimal(Int.One, 0);

        private readonly Int unscaled;

        public int Scale { get; }

        private BigDecimal(Int unscaledValue, int scale)
        {
            unscaled = unscaledValue;
            Scale = scale;
        }

        public BigDecimal(long value) : this(new Int(value), 0) { }

        public BigDecimal(ulong value) : this(new Int(value), 0) { }

        public BigDecimal(int value, MathContext mc) : this(new Int(value), 0, mc) { }

        /// <summary>The exact binary value of the double, e.g. 0.5 gives 0.5 and 0.1 gives 0.1000000000000000055511151231257827021181583404541015625.</summary>
        public BigDecimal(double value) : this(FromDouble(value)) { }

        public BigDecimal(double value, MathContext mc) : this(FromDouble(value), mc) { }

        private BigDecimal(BigDecimal value) : this(value.unscaled, value.Scale) { }

        private BigDecimal(BigDecimal value, MathContext mc) : this(value.unscaled, value.Scale, mc) { }

        private BigDecimal(Int unscaledValue, int scale, MathContext mc)
        {
            var rounded = Round(unscaledValue, scale, mc);
            unscaled = rounded.unscaled;
            Scale = rounded.Scale;
        }

        private static BigDecimal FromDouble(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) throw new FormatException("Infinite or NaN");
            if (value == 0) return Zero;

            var bits = BitConverter.DoubleToInt64Bits(value);
            var exponent = (int)((bits >> 52) & 0x7FF);
            var significand = bits & 0xFFFFFFFFFFFFFL;
            if (exponent == 0) exponent = 1; else significand |= 1L << 52;
            exponent -= 1075;
            while ((significand & 1) == 0) { significand >>= 1; exponent++; }

            var unscaledValue = exponent >= 0 ? new Int(significand) << exponent : significand * Int.Pow(5, -exponent);
            return new BigDecimal(bits < 0 ? -unscaledValue : unscaledValue, System.Math.Max(0, -exponent));
        }

        public static implicit operator BigDecimal(int value) { return new BigDecimal((long)value); }

        public static BigDecimal operator -(BigDecimal value) { return value.Negate(); }

        #region Parse

        /// <summary>Text such as "-12.50", "1E-05" or "1.5e+3"; no spaces or group separators.</summary>
        public static BigDecimal Parse(string s)
        {
            return TryParse(s, out var result) ? result : throw new FormatException($"Not a number: {s}");
        }

        public static BigDecimal Parse(string s, MathContext mc)
        {
            return new BigDecimal(Parse(s), mc);
        }

        public static bool TryParse(string s, MathContext mc, out BigDecimal result)
        {
            var ok = TryParse(s, out result);
            if (ok) result = new BigDecimal(result, mc);
            return ok;
        }

        public static bool TryParse(string s, out BigDecimal result)
        {
            result = null;
            if (string.IsNullOrEmpty(s)) return false;

            var i = 0;
            var negative = s[0] == '-';
            if (s[0] == '-' || s[0] == '+') i++;

            var digits = new StringBuilder();
            var scale = 0L;
            var hasPoint = false;
            for (; i < s.Length; i++)
            {
                var c = s[i];
                if (c >= '0' && c <= '9')
                {
                    digits.Append(c);
                    if (hasPoint) scale++;
                }
                else if (c == '.' && !hasPoint) hasPoint = true;
                else break;
            }
            if (digits.Length == 0) return false;

            if (i < s.Length)
            {
                if ((s[i] != 'e' && s[i] != 'E') || !int.TryParse(s.Substring(i + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var exponent)) return false;
                scale -= exponent;
            }
            if (scale > int.MaxValue || scale < int.MinValue) return false;

            var value = Int.Parse(digits.ToString(), CultureInfo.InvariantCulture);
            result = new BigDecimal(negative ? -value : value, (int)scale);
            return true;
        }

        #endregion

        #region Properties

        public int Sign { get { return unscaled.Sign; } }

        public bool IsZero { get { return unscaled.IsZero; } }

        /// <summary>Number of digits of the unscaled value (1 for zero): 123.45 has precision 5.</summary>
        public int Precision { get { return DigitCount(unscaled); } }

        #endregion

        #region Arithmetic

        public BigDecimal Negate() { return new BigDecimal(-unscaled, Scale); }

        public BigDecimal Add(BigDecimal augend)
        {
            var scale = System.Math.Max(Scale, augend.Scale);
            return new BigDecimal(Rescale(unscaled, Scale, scale) + Rescale(augend.unscaled, augend.Scale, scale), scale);
        }

        public BigDecimal Add(BigDecimal augend, MathContext mc) { return new BigDecimal(Add(augend), mc); }

        public BigDecimal Subtract(BigDecimal subtrahend) { return Add(subtrahend.Negate()); }

        public BigDecimal Subtract(BigDecimal subtrahend, MathContext mc) { return new BigDecimal(Subtract(subtrahend), mc); }

        public BigDecimal Multiply(BigDecimal multiplicand) { return new BigDecimal(unscaled * multiplicand.unscaled, checked(Scale + multiplicand.Scale)); }

        public BigDecimal Multiply(BigDecimal multiplicand, MathContext mc) { return new BigDecimal(Multiply(multiplicand), mc); }

        /// <summary>The quotient with the given scale, rounded with the given mode.</summary>
        public BigDecimal Divide(BigDecimal divisor, int scale, RoundingMode roundingMode)
        {
            CheckDivisor(divisor);
            return new BigDecimal(DivideToScale(divisor, scale, roundingMode, out _), scale);
        }

        /// <summary>
        /// The quotient rounded to mc.Precision significant digits (1/3 at 32 digits gives 0.333… with 32 threes).
        /// An exact quotient keeps no more trailing zeros than its preferred scale (this scale less the divisor's) needs: 6/2 gives 3, 1/8 gives 0.125.
        /// </summary>
        public BigDecimal Divide(BigDecimal divisor, MathContext mc)
        {
            CheckDivisor(divisor);
            var preferredScale = (long)Scale - divisor.Scale;
            if (IsZero) return new BigDecimal(Int.Zero, (int)System.Math.Max(System.Math.Min(preferredScale, int.MaxValue), int.MinValue));

            // A first guess of the scale that gives mc.Precision digits; one step less when rounding carries over.
            var scale = mc.Precision - DigitCount(unscaled) + DigitCount(divisor.unscaled) + Scale - divisor.Scale;
            Int quotient;
            bool exact;
            while (true)
            {
                quotient = DivideToScale(divisor, scale, mc.RoundingMode, out exact);
                if (DigitCount(quotient) <= mc.Precision) break;
                scale--;
            }

            while (exact && scale > preferredScale && !quotient.IsZero && (quotient % 10).IsZero)
            {
                quotient /= 10;
                scale--;
            }
            return new BigDecimal(quotient, scale);
        }

        private Int DivideToScale(BigDecimal divisor, int scale, RoundingMode roundingMode, out bool exact)
        {
            var shift = (long)scale - Scale + divisor.Scale;
            var numerator = shift >= 0 ? unscaled * Int.Pow(10, (int)shift) : unscaled;
            var denominator = shift >= 0 ? divisor.unscaled : divisor.unscaled * Int.Pow(10, (int)-shift);
            return DivideAndRound(numerator, denominator, roundingMode, out exact);
        }

        private static void CheckDivisor(BigDecimal divisor)
        {
            if (divisor.IsZero) throw new DivideByZeroException("Division by zero");
        }

        /// <summary>The value with the given scale; a smaller scale rounds with the given mode. Negative scales round left of the point.</summary>
        public BigDecimal SetScale(int newScale, RoundingMode roundingMode)
        {
            if (newScale >= Scale) return new BigDecimal(Rescale(unscaled, Scale, newScale), newScale);
            return new BigDecimal(DivideAndRound(unscaled, Int.Pow(10, Scale - newScale), roundingMode, out _), newScale);
        }

        #endregion

        #region Comparison and conversion

        /// <summary>Compares the values; the scale does not matter (2.50 equals 2.5).</summary>
        public int CompareTo(BigDecimal other)
        {
            var scale = System.Math.Max(Scale, other.Scale);
            return Rescale(unscaled, Scale, scale).CompareTo(Rescale(other.unscaled, other.Scale, scale));
        }

        /// <summary>Equal in value and scale, as in Java (2.50 is not 2.5).</summary>
        public override bool Equals(object obj)
        {
            return obj is BigDecimal other && other.Scale == Scale && other.unscaled == unscaled;
        }

        public override int GetHashCode() { return 31 * unscaled.GetHashCode() + Scale; }

        /// <summary>Digits without exponent: 1E+3 gives "1000", 0.00 gives "0.00".</summary>
        public string ToPlainString()
        {
            if (Scale <= 0)
            {
                return IsZero ? "0" : unscaled.ToString(CultureInfo.InvariantCulture) + new string('0', -Scale);
            }
            var digits = Int.Abs(unscaled).ToString(CultureInfo.InvariantCulture).PadLeft(Scale + 1, '0');
            return (Sign < 0 ? "-" : "") + digits.Substring(0, digits.Length - Scale) + "." + digits.Substring(digits.Length - Scale);
        }

        /// <summary>The integer part (towards zero).</summary>
        public BigInteger ToBigInteger() { return new BigInteger(IntegerPart()); }

        /// <summary>The integer part (towards zero), keeping its low 32 bits as Java does.</summary>
        public int ToInt32() { return unchecked((int)(uint)(IntegerPart() & uint.MaxValue)); }

        /// <summary>The integer part (towards zero), keeping its low 64 bits as Java does.</summary>
        public long ToInt64() { return unchecked((long)(ulong)(IntegerPart() & ulong.MaxValue)); }

        public double ToDouble()
        {
            return double.Parse(unscaled.ToString(CultureInfo.InvariantCulture) + "E" + (-(long)Scale).ToString(CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>Rounds half-even to what System.Decimal holds (at most 28 decimals, 96 bits); larger values throw OverflowException.</summary>
        public decimal ToDecimal()
        {
            var value = Scale > 28 ? SetScale(28, RoundingMode.HalfEven) : Scale < 0 ? SetScale(0, RoundingMode.HalfEven) : this;
            var max = (Int.One << 96) - 1;
            while (Int.Abs(value.unscaled) > max && value.Scale > 0)
            {
                value = value.SetScale(value.Scale - 1, RoundingMode.HalfEven);
            }
            if (Int.Abs(value.unscaled) > max) throw new OverflowException("Value was either too large or too small for a Decimal.");

            var bytes = Int.Abs(value.unscaled).ToByteArray();
            var words = new int[3];
            for (var i = 0; i < bytes.Length && i < 12; i++) words[i / 4] |= bytes[i] << (8 * (i % 4));
            return new decimal(words[0], words[1], words[2], value.Sign < 0, (byte)value.Scale);
        }

        #endregion

        #region Helpers

        private Int IntegerPart()
        {
            return Scale <= 0 ? unscaled * Int.Pow(10, -Scale) : Int.Divide(unscaled, Int.Pow(10, Scale));
        }

        private static int DigitCount(Int value)
        {
            return value.IsZero ? 1 : Int.Abs(value).ToString(CultureInfo.InvariantCulture).Length;
        }

        private static Int Rescale(Int value, int fromScale, int toScale)
        {
            return value * Int.Pow(10, toScale - fromScale);
        }

        /// <summary>Rounds the value to mc.Precision significant digits (no rounding when the precision is 0).</summary>
        private static BigDecimal Round(Int value, int scale, MathContext mc)
        {
            var drop = DigitCount(value) - mc.Precision;
            if (mc.Precision <= 0 || drop <= 0) return new BigDecimal(value, scale);

            var rounded = DivideAndRound(value, Int.Pow(10, drop), mc.RoundingMode, out _);
            if (DigitCount(rounded) > mc.Precision)
            {
                rounded /= 10;
                drop++;
            }
            return new BigDecimal(rounded, checked(scale - drop));
        }

        /// <summary>numerator / denominator rounded to an integer with the given mode.</summary>
        private static Int DivideAndRound(Int numerator, Int denominator, RoundingMode roundingMode, out bool exact)
        {
            var quotient = Int.DivRem(numerator, denominator, out var remainder);
            exact = remainder.IsZero;
            if (exact) return quotient;

            var half = (Int.Abs(remainder) * 2).CompareTo(Int.Abs(denominator));
            bool awayFromZero;
            switch (roundingMode)
            {
                case RoundingMode.Up: awayFromZero = true; break;
                case RoundingMode.Down: awayFromZero = false; break;
                case RoundingMode.HalfUp: awayFromZero = half >= 0; break;
                case RoundingMode.HalfDown: awayFromZero = half > 0; break;
                case RoundingMode.HalfEven: awayFromZero = half > 0 || (half == 0 && !quotient.IsEven); break;
                default: throw new ArgumentOutOfRangeException(nameof(roundingMode));
            }
            return awayFromZero ? quotient + (numerator.Sign == denominator.Sign ? 1 : -1) : quotient;
        }

        #endregion
    }
}
