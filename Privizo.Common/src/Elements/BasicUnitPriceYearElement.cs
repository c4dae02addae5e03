/*
 * Holds a basic unit price's year as a string rather than a number, built empty or from text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価の年です。
    /// </summary>
    public class BasicUnitPriceYearElement : StringValueBaseElement
    {
        public BasicUnitPriceYearElement() { }
        public BasicUnitPriceYearElement(string value) : base(value) { }
    }
}
