/*
 * Holds as a bool whether the calculation uses the rate alone, through ValueBaseElement<bool>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 率だけで計算するかどうかです。
    /// </summary>
    public class IsRateOnlyCalculationElement : ValueBaseElement<bool>
    {
        public IsRateOnlyCalculationElement() { }
        public IsRateOnlyCalculationElement(bool value) : base(value) { }
    }
}
