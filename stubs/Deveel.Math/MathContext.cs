// Stand-in for the Deveel.Math library (not served): a precision (significant digits) and a rounding mode.
namespace Deveel.Math
{
    public sealed class MathContext
    {
        /// <summary>16 digits, half-even (IEEE 754 decimal64).</summary>
        public static readonly MathContext Decimal64 = new MathContext(16, RoundingMode.HalfEven);

        public int Precision { get; }
        public RoundingMode RoundingMode { get; }

        /// <summary>Rounds half up, as the Java-style original does by default.</summary>
        public MathContext(int precision) : this(precision, RoundingMode.HalfUp) { }

        public MathContext(int precision, RoundingMode roundingMode)
        {
            Precision = precision;
            RoundingMode = roundingMode;
        }
    }
}
