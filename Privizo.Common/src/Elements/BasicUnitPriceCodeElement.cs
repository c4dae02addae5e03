/*
 * Typed string wrapper for a basic unit price code, with Value and ToString from the base element.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価コードです。
    /// </summary>
    public class BasicUnitPriceCodeElement : StringValueBaseElement
    {
        public BasicUnitPriceCodeElement() { }
        public BasicUnitPriceCodeElement(string value) : base(value) { }
    }
}
