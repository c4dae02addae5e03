/*
 * Typed string wrapper for a basic unit price month, with Value and ToString from the base
 * element.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価の月です。
    /// </summary>
    public class BasicUnitPriceMonthElement : StringValueBaseElement
    {
        public BasicUnitPriceMonthElement() { }
        public BasicUnitPriceMonthElement(string value) : base(value) { }
    }
}
