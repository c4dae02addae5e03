/*
 * Checks the decimal helpers and the choice between an item's own round formula and the common
 * one.
 */
using System;
using Privizo.Common.Utility;
using Xunit;

namespace Privizo.Common.Calculator.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void DecimalHelpersCalculateExactlyAndRoundToDecimal()
        {
            Assert.Equal(0.3m, 0.1m.AddDecimal(0.2m));
            Assert.Equal(0.3333333333333333333333333333m, 1m.DividDecimal(3m));
            Assert.Equal(10m, new[] { 0.1m, 3.3m, 6.6m }.SumDecimal());
            // Decimal addition keeps the largest scale of its inputs, one place here, so the text
            // is 10.0 and not 10.
            Assert.Equal("10.0", Utility.Utility.SumDecimalToString(new[] { 0.1m, 3.3m, 6.6m }));
            Assert.Throws<DivideByZeroException>(() => 1m.DividDecimal(0m));

            Assert.True("1E-05".TryParseRoundDecimal(out var small));
            Assert.Equal(0.00001m, small);
            Assert.False("1,000".TryParseRoundDecimal(out _));
            Assert.Throws<FormatException>(() => "abc".ConvertToRoundDecimal());
        }

        [Fact]
        public void InheritedRoundFormulaTakesTheCommonOne()
        {
            // An own rule of {1} defers: the common rule moves to the first slot, and the second
            // slot becomes {0}, no rounding. Any other own rule stays first, with the common rule
            // after it.
            Assert.Equal(("{2:3:0}", "{0}"), Utility.Utility.ResolveRoundFormulas("{1}", "{2:3:0}"));
            Assert.Equal(("{2:1:2}", "{2:3:0}"), Utility.Utility.ResolveRoundFormulas("{2:1:2}", "{2:3:0}"));
        }
    }
}
