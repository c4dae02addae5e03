/*
 * Holds the rounding method as a RoundMethodType value.
 */
using Privizo.Types;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 丸め方法です。
    /// </summary>
    public class RoundMethodElement : ValueBaseElement<RoundMethodType>
    {
        public RoundMethodElement() { }
        public RoundMethodElement(RoundMethodType value) : base(value) { }
        /// <summary>
        /// Casts any int to the enum unchecked, so undefined codes are kept as given.
        /// </summary>
        public RoundMethodElement(int value) : base((RoundMethodType)value) { }
    }
}
