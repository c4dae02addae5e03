/*
 * Checks BigDecimalGm with xUnit: arithmetic held to 32 significant digits, rounding at a given
 * digit and on negative values, IConvertible conversions, comparison with null, and hashing of
 * equal values. N builds each value from a string unless a double or int constructor is the thing
 * under test.
 */
using System;
using Privizo.Common.Calculator.Types;
using Xunit;

namespace Privizo.Common.Calculator.Tests
{
    public class BigDecimalGmTests
    {
        private static BigDecimalGm N(string text) { return new BigDecimalGm(text); }

        [Fact]
        public void ArithmeticKeeps32SignificantDigits()
        {
            // Built from doubles, 0.1 + 0.2 must still equal 0.3 exactly, which a double sum
            // (0.30000000000000004) would not.
            Assert.True(new BigDecimalGm(0.1) + new BigDecimalGm(0.2) == N("0.3"));
            Assert.Equal("0.33333333333333333333333333333333", (N("1") / N("3")).ToString());
            // The quotient is already cut at 32 digits, so multiplying it back by 3 gives 32 nines
            // rather than 1.
            Assert.Equal("0.99999999999999999999999999999999", (N("1") / N("3") * N("3")).ToString());
            Assert.Equal("1.41421356237309504880168872420970", N("2").Sqrt().ToString());
            Assert.Equal(0.6666666666666666666666666667m, (decimal)(N("2") / N("3")));
            Assert.Throws<DivideByZeroException>(() => N("1") / N("0"));
        }

        [Fact]
        public void RoundingAtAGivenDigit()
        {
            // Round sends the exact half 1234.5 up, while Round56 keeps it down and goes up only
            // above the half, as 1234.51 shows.
            Assert.Equal("1235", BigDecimalGm.Round(N("1234.5"), 0).ToString());
            Assert.Equal("1234", BigDecimalGm.Round56(N("1234.5"), 0).ToString());
            Assert.Equal("1235", BigDecimalGm.Round56(N("1234.51"), 0).ToString());
            // A negative digit rounds left of the point: -3 works on the thousands, so 123999
            // becomes 123000 and 123001 becomes 124000.
            Assert.Equal("123000", BigDecimalGm.RoundDown(N("123999"), -3).ToString());
            Assert.Equal("124000", BigDecimalGm.RoundUp(N("123001"), -3).ToString());
            // RoundJIS takes an exact half to the even neighbour: 2.5 becomes 2 and 3.5 becomes 4.
            Assert.Equal("2", BigDecimalGm.RoundJIS(N("2.5"), 0).ToString());
            Assert.Equal("4", BigDecimalGm.RoundJIS(N("3.5"), 0).ToString());
            // Left rounding counts digits from the first nonzero one: two digits of 12345.678 give
            // 12000, and two digits of 0.00121, rounded up, give 0.0013.
            Assert.Equal("12000", BigDecimalGm.LeftRound(N("12345.678"), 2).ToString());
            Assert.Equal("0.0013", BigDecimalGm.LeftRoundUp(N("0.00121"), 2).ToString());
            // The M variants round negative values the other way.
            Assert.Equal("-3", BigDecimalGm.Round(N("-2.5"), 0).ToString());
            Assert.Equal("-2", BigDecimalGm.RoundM(N("-2.5"), 0).ToString());
            Assert.Equal("-1", BigDecimalGm.RoundDownM(N("-0.1"), 0).ToString());
        }

        [Fact]
        public void ConversionsAndNullComparison()
        {
            var value = N("1234.5");
            Assert.Equal(1234, Convert.ToInt32(value));
            Assert.Equal(1234.5m, value.ToType<decimal>());
            Assert.Throws<InvalidCastException>(() => ((IConvertible)value).ToType(typeof(Guid), null));

            BigDecimalGm missing = null;
            Assert.True(missing == null);
            Assert.True(value != null);
            Assert.False(value == null);
        }

        [Fact]
        public void EqualValuesOfAnotherScaleFindEachOtherInASet()
        {
            var set = new System.Collections.Generic.HashSet<BigDecimalGm> { N("2.5") * N("2") };

            Assert.Contains(new BigDecimalGm(5), set);
        }
    }
}
