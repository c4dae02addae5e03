/*
 * Holds a basic unit price's standard name as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価の規格です。
    /// </summary>
    public class BasicUnitPriceStandardNameElement : StringValueBaseElement
    {
        public BasicUnitPriceStandardNameElement() { }
        public BasicUnitPriceStandardNameElement(string value) : base(value) { }
    }
}
