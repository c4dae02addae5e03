/*
 * Holds as a bool whether rounding goes by significant digits, through ValueBaseElement<bool>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 有効桁数で丸めるかどうかです。
    /// </summary>
    public class IsSignificantDigitsElement : ValueBaseElement<bool>
    {
        public IsSignificantDigitsElement() { }
        public IsSignificantDigitsElement(bool value) : base(value) { }
    }
}
