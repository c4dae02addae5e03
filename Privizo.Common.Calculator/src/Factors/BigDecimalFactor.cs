/*
 * Wraps an arbitrary-precision decimal (BigDecimalGm) as a calculator value factor. Every
 * constructor passes a BigDecimalGm to the NumericFactor base, and the typed BaseValue property
 * casts it back out. Conversions to decimal, double and int clamp to the target type's range
 * instead of overflowing. Each rounding method reads its digit count from another factor through
 * ToInt, calls the matching static BigDecimalGm routine and wraps the result in a new factor.
 * BigDecimalPiFactor is a preset instance holding pi to 32 decimal places.
 */
using System;
using Privizo.Common.Calculator.Types;

namespace Privizo.Common.Calculator.Factors
{
    // 有効桁数無制限の小数のファクター
    public class BigDecimalFactor : NumericFactor
    {
        // 計算時に使われる値
        public new BigDecimalGm BaseValue
        {
            // Casts the value stored by the base class; every constructor here stores a
            // BigDecimalGm, so the cast holds for instances built through them.
            get { return (BigDecimalGm) base.BaseValue; }
        }

        /// <summary>
        /// Copies another numeric factor by converting it with ToBigDecimal, so a BoolFactor
        /// becomes 1 or 0; a null argument passes null to the base instead of throwing.
        /// </summary>
        public BigDecimalFactor(NumericFactor value) : base(value != null ? value.ToBigDecimal() : null)
        {
        }

        // 再利用用にbdをベースにFactorを作成する。
        public BigDecimalFactor(BigDecimalGm bd) : base(bd)
        {
        }

        /// <summary>
        /// The parameterless form yields zero through the int overload.
        /// </summary>
        public BigDecimalFactor() : this(new BigDecimalGm(0))
        {
        }

        public BigDecimalFactor(int val) : this(new BigDecimalGm(val))
        {
        }

        public BigDecimalFactor(float val) : this(new BigDecimalGm(val))
        {
        }

        public BigDecimalFactor(double val) : this(new BigDecimalGm(val))
        {
            // The chained constructor has already built the BigDecimalGm before this check runs,
            // so a NaN or infinite input reaches that constructor first and is then rejected here
            // with ArgumentException.
            if (double.IsInfinity(val) || double.IsNaN(val))
            {
                throw new ArgumentException();
            }
        }

        public BigDecimalFactor(decimal val) : this(new BigDecimalGm(val))
        {
        }

        /// <summary>
        /// The text goes to BigDecimalGm unchanged; FactorFactory passes numeric tokens here,
        /// including ones with a leading sign from variable values.
        /// </summary>
        public BigDecimalFactor(string str) : this(new BigDecimalGm(str))
        {
        }

        // BigDecimal型に変換
        public override BigDecimalGm ToBigDecimal()
        {
            return BaseValue;
        }

        // 再利用用にbdをベースにNumericFacotrを作成する。
        protected override NumericFactor Create(BigDecimalGm value)
        {
            // Wraps a computed value in a new BigDecimalFactor so the result keeps this type.
            return new BigDecimalFactor(value);
        }

        // decimal型に変換
        public override decimal ToDecimal()
        {
            // Clamps rather than overflowing: a value of 1E40 returns decimal.MaxValue (about
            // 7.9E28), and a value below decimal.MinValue returns decimal.MinValue; only in-range
            // values reach the cast.
            if (decimal.MinValue > BaseValue)
            {
                return decimal.MinValue;
            }
            if (decimal.MaxValue < BaseValue)
            {
                return decimal.MaxValue;
            }
            return (decimal) BaseValue;
        }

        public override double ToDouble()
        {
            // Same clamping for the double range, so values beyond about ±1.8E308 come back as
            // double.MinValue or double.MaxValue rather than infinity.
            if (double.MinValue > BaseValue)
            {
                return double.MinValue;
            }
            if (double.MaxValue < BaseValue)
            {
                return double.MaxValue;
            }
            return (double) BaseValue;
        }

        public override int ToInt()
        {
            // Clamps to the int range: 3,000,000,000 returns 2147483647 and -3,000,000,000 returns
            // -2147483648.
            if (int.MinValue > BaseValue)
            {
                return int.MinValue;
            }
            if (int.MaxValue < BaseValue)
            {
                return int.MaxValue;
            }
            return (int) BaseValue;
        }

        public override bool ToBool()
        {
            // Any nonzero value, however small (for example 0.0001), is true; only an exact zero
            // is false.
            return BaseValue.CompareTo(0) != 0;
        }

        public override string ToString()
        {
            return BaseValue.ToString();
        }

        public override NumericFactor RoundDown(NumericFactor val)
        {
            // The digit count comes from the argument's ToInt, so it is clamped to the int range
            // and a BoolFactor argument means 1 or 0 digits; the result is always a new
            // BigDecimalFactor. The other rounding overloads repeat this pattern with their own
            // BigDecimalGm routine.
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.RoundDown(BaseValue, val.ToInt()));
        }

        public override NumericFactor RoundDownM(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.RoundDownM(BaseValue, val.ToInt()));
        }

        public override NumericFactor RoundUp(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.RoundUp(BaseValue, val.ToInt()));
        }

        public override NumericFactor RoundUpM(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.RoundUpM(BaseValue, val.ToInt()));
        }

        public override NumericFactor Round(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.Round(BaseValue, val.ToInt()));
        }

        public override NumericFactor RoundM(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.RoundM(BaseValue, val.ToInt()));
        }

        public override NumericFactor Round56(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.Round56(BaseValue, val.ToInt()));
        }

        public override NumericFactor Round56M(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.Round56M(BaseValue, val.ToInt()));
        }

        public override NumericFactor RoundJIS(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.RoundJIS(BaseValue, val.ToInt()));
        }

        public override NumericFactor LeftRoundJIS(NumericFactor val)
        {
            if (val == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRoundJIS(BaseValue, val.ToInt()));
        }

        /// <summary>
        /// The Left* variants take their count in leftDigits but otherwise repeat the null check,
        /// ToInt conversion and wrap-in-new-factor steps of the rounding methods above.
        /// </summary>
        public override NumericFactor LeftRoundDown(NumericFactor leftDigits)
        {
            if (leftDigits == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRoundDown(BaseValue, leftDigits.ToInt()));
        }

        public override NumericFactor LeftRoundDownM(NumericFactor leftDigits)
        {
            if (leftDigits == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRoundDownM(BaseValue, leftDigits.ToInt()));
        }

        public override NumericFactor LeftRoundUp(NumericFactor leftDigits)
        {
            if (leftDigits == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRoundUp(BaseValue, leftDigits.ToInt()));
        }

        public override NumericFactor LeftRoundUpM(NumericFactor leftDigits)
        {
            if (leftDigits == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRoundUpM(BaseValue, leftDigits.ToInt()));
        }

        public override NumericFactor LeftRound(NumericFactor leftDigits)
        {
            if (leftDigits == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRound(BaseValue, leftDigits.ToInt()));
        }

        public override NumericFactor LeftRoundM(NumericFactor leftDigits)
        {
            if (leftDigits == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRoundM(BaseValue, leftDigits.ToInt()));
        }

        public override NumericFactor LeftRound56(NumericFactor leftDigits)
        {
            if (leftDigits == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRound56(BaseValue, leftDigits.ToInt()));
        }

        public override NumericFactor LeftRound56M(NumericFactor leftDigits)
        {
            if (leftDigits == null)
            {
                throw new ArgumentException();
            }
            return new BigDecimalFactor(BigDecimalGm.LeftRound56M(BaseValue, leftDigits.ToInt()));
        }
    }

    public class BigDecimalPiFactor : BigDecimalFactor
    {
        /// <summary>
        /// Built from the decimal literal, so this pi carries exactly 32 decimal places.
        /// </summary>
        public BigDecimalPiFactor() : base("3.14159265358979323846264338327950")
        {
        }
    }
}
