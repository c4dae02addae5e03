/*
 * Typed string wrapper for a basic unit price category code; Value and ToString come from the base
 * element.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価の分類コードです。
    /// </summary>
    public class BasicUnitPriceCategoryCodeElement : StringValueBaseElement
    {
        public BasicUnitPriceCategoryCodeElement() { }
        public BasicUnitPriceCategoryCodeElement(string value) : base(value) { }
    }
}
