/*
 * Typed string wrapper for a basic unit price name, with Value and ToString from the base element.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価名称です。
    /// </summary>
    public class BasicUnitPriceNameElement : StringValueBaseElement
    {
        public BasicUnitPriceNameElement() { }
        public BasicUnitPriceNameElement(string value) : base(value) { }
    }
}
