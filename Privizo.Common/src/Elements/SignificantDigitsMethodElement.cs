/*
 * Holds how significant digits are rounded, reusing RoundMethodType, with no int constructor.
 */
using Privizo.Types;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 有効桁数の丸め方法です。
    /// </summary>
    public class SignificantDigitsMethodElement : ValueBaseElement<RoundMethodType>
    {
        public SignificantDigitsMethodElement() { }
        public SignificantDigitsMethodElement(RoundMethodType value) : base(value) { }
    }
}
