// Stand-in for the Deveel.Math library (not served): the integer that BigDecimal.ToBigInteger returns.
namespace Deveel.Math
{
    public sealed class BigInteger
    {
        public System.Numerics.BigInteger Value { get; }

        public BigInteger(System.Numerics.BigInteger value) { Value = value; }

        public static implicit operator BigInteger(int value) { return new BigInteger(value); }

        public override string ToString() { return Value.ToString(); }
    }
}
