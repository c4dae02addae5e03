/*
 * Helpers for Deveel.Math BigDecimal: turning a decimal into one, a square root, and rounding to a
 * given scale by one of five modes. Round maps each mode to a private helper. Each helper picks a
 * RoundingMode, and for negative values it can swap that mode for its mirror when
 * isPositiveDirection is false.
 */
using System;
using System.Globalization;
using Deveel.Math;
namespace Privizo.Common.Calculator.Types
{
    public static class BigDecimalEx
    {
        public enum TypeRound
        {
            /// <summary>
            /// ◎四捨五入
            /// </summary>
            SISYA_GONYU = 0,
            /// <summary>
            /// ◎五捨六入
            /// </summary>
            GOSYA_ROKUNYU = 1,
            /// <summary>
            /// ◎切捨て
            /// </summary>
            KIRISUTE = 2,
            /// <summary>
            /// ◎切上げ
            /// </summary>
            KIRIAGE = 3,
            /// <summary>
            /// ◎JIS
            /// </summary>
            JIS = 4,

        }

        public static BigDecimal ToBigDecimal(decimal value)
        {
            // Goes through the invariant-culture string so that the decimal's digits and trailing
            // zeros carry over, e.g. 1.50m parses to 1.50, and a culture that uses a comma for the
            // decimal point cannot break parsing.
            return BigDecimal.Parse(value.ToString(CultureInfo.InvariantCulture));
        }
        public static BigDecimal ToBigDecimal(decimal value, int scl)
        {
            // The MathContext built from scl limits the number of significant digits while
            // parsing; it does not set the number of places after the point.
            return BigDecimal.Parse(value.ToString(CultureInfo.InvariantCulture), new MathContext(scl));
        }


        /// <summary>
        /// Newton's method, seeded from a double square root. scale is the number of decimal places
        /// used in each division step.
        /// </summary>
        public static BigDecimal Sqrt(BigDecimal a, int scale)
        {
            BigDecimal x = new BigDecimal(Math.Sqrt(a.ToDouble()), Deveel.Math.MathContext.Decimal64);//x0
            // The double seed holds only about 16 significant digits, so for scale up to 16 it is
            // only rounded to scale, half-even, and returned.
            if (scale < 17)
            {
                x = x.SetScale(scale, Deveel.Math.RoundingMode.HalfEven);
                return x;
            }
            BigDecimal two = new BigDecimal(2.0);//2.0用于迭代
            // Each Newton step roughly doubles the correct digits, so the count starts at 16 and
            // doubles until it reaches scale. For scale 40 the loop runs at 16 and 32, giving two
            // steps.
            for (int precision = 16; precision < scale; precision *= 2)
            {//预设精度为16，后面每迭代一次乘2
                x = x.Subtract((x.Multiply(x).Subtract(a)).Divide(x.Multiply(two), scale, Deveel.Math.RoundingMode.HalfEven));
            }//牛顿迭代法求平方根
            return x;
        }

        /// <summary>
        /// isPositiveDirection true applies the chosen mode the same way to both signs. With false,
        /// a negative value is rounded with the mirrored mode, so rounding follows the number line
        /// rather than distance from zero. Values outside the enum throw.
        /// </summary>
        public static BigDecimal Round(BigDecimal value, int scale, TypeRound mode, bool isPositiveDirection)
        {
            switch (mode)
            {
                case TypeRound.GOSYA_ROKUNYU:
                    {
                        return RoundGosyaRokunyu(value, scale, isPositiveDirection);
                    }
                case TypeRound.JIS:
                    {
                        return RoundRentarix(value, scale, isPositiveDirection);
                    }
                case TypeRound.KIRIAGE:
                    {
                        return RoundKiriAge(value, scale, isPositiveDirection);
                    }
                case TypeRound.KIRISUTE:
                    {
                        return RoundKiriSute(value, scale, isPositiveDirection);
                    }
                case TypeRound.SISYA_GONYU:
                    {
                        return RoundSisyaGonyu(value, scale, isPositiveDirection);
                    }
                default:
                    throw new Exception();
            }
        }

        private static BigDecimal RoundSisyaGonyu(BigDecimal value, int scale, bool isPositiveDirection)
        {
            if (value == null) throw new ArgumentException();
            if (isPositiveDirection == true)
            {
                return value.SetScale(scale, Deveel.Math.RoundingMode.HalfUp);
            }
            else
            {
                // Negative values use HalfDown here, so ties go toward positive infinity: -2.5
                // becomes -2, while 2.5 still becomes 3.
                if (value.CompareTo(0) >= 0)
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.HalfUp);
                }
                else
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.HalfDown);
                }
            }
        }
        private static BigDecimal RoundGosyaRokunyu(BigDecimal value, int scale, bool isPositiveDirection)
        {
            if (value == null) throw new ArgumentException();
            if (isPositiveDirection == true)
            {
                return value.SetScale(scale, Deveel.Math.RoundingMode.HalfDown);
            }
            else
            {
                // Ties go toward zero for positive values (2.5 becomes 2) and away from zero for
                // negative ones (-2.5 becomes -3), so every tie moves toward negative infinity.
                if (value.CompareTo(0) >= 0)
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.HalfDown);
                }
                else
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.HalfUp);
                }
            }
        }

        private static BigDecimal RoundKiriSute(BigDecimal value, int scale, bool isPositiveDirection)
        {
            if (value == null) throw new ArgumentException();
            if (isPositiveDirection == true)
            {
                return value.SetScale(scale, Deveel.Math.RoundingMode.Down);
            }
            else
            {
                // Down for non-negative values and Up for negative ones acts as a floor: 2.7
                // becomes 2 and -2.3 becomes -3.
                if (value.CompareTo(0) >= 0)
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.Down);
                }
                else
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.Up);
                }
            }
        }
        private static BigDecimal RoundKiriAge(BigDecimal value, int scale, bool isPositiveDirection)
        {
            if (value == null) throw new ArgumentException();
            if (isPositiveDirection == true)
            {
                return value.SetScale(scale, Deveel.Math.RoundingMode.Up);
            }
            else
            {
                // Up for non-negative values and Down for negative ones acts as a ceiling: 2.3
                // becomes 3 and -2.7 becomes -2.
                if (value.CompareTo(0) >= 0)
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.Up);
                }
                else
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.Down);
                }
            }
        }

        private static BigDecimal RoundRentarix(BigDecimal value, int scale, bool isPositiveDirection)
        {
            if (value == null) throw new ArgumentException();
            // Every branch uses HalfEven, so isPositiveDirection has no effect here: 2.5 becomes
            // 2, 3.5 becomes 4 and -2.5 becomes -2.
            if (isPositiveDirection == true)
            {
                return value.SetScale(scale, Deveel.Math.RoundingMode.HalfEven);
            }
            else
            {
                if (value.CompareTo(0) >= 0)
                {
                    return value.SetScale(scale, Deveel.Math.RoundingMode.HalfEven);
                }
                else
                {
                    //誰も対応していない
                    return value.SetScale(scale, Deveel.Math.RoundingMode.HalfEven);
                }
            }
        }
    }
}
