/*
 * Holds a rate detail's lower limit as a string rather than a number, built empty or from text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 率明細の下限値です。
    /// </summary>
    public class RateDetailMinimumValueElement : StringValueBaseElement
    {
        public RateDetailMinimumValueElement() { }
        public RateDetailMinimumValueElement(string value) : base(value) { }
    }
}
