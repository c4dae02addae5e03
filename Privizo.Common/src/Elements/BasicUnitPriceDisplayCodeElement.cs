/*
 * Typed string wrapper for a basic unit price display code, with Value and ToString from the base
 * element.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価表示コードです。
    /// </summary>
    public class BasicUnitPriceDisplayCodeElement : StringValueBaseElement
    {
        public BasicUnitPriceDisplayCodeElement() { }
        public BasicUnitPriceDisplayCodeElement(string value) : base(value) { }
    }
}
