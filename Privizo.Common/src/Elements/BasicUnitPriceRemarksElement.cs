/*
 * Holds a basic unit price's remarks as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価の備考です。
    /// </summary>
    public class BasicUnitPriceRemarksElement : StringValueBaseElement
    {
        public BasicUnitPriceRemarksElement() { }
        public BasicUnitPriceRemarksElement(string value) : base(value) { }
    }
}
