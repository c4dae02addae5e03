/*
 * Holds a rate detail's upper limit as a string rather than a number, built empty or from text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 率明細の上限値です。
    /// </summary>
    public class RateDetailMaximumValueElement : StringValueBaseElement
    {
        public RateDetailMaximumValueElement() { }
        public RateDetailMaximumValueElement(string value) : base(value) { }
    }
}
