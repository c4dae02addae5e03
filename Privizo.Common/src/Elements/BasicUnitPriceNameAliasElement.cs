/*
 * Typed string wrapper for an alias of a basic unit price name, with Value and ToString inherited.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価名称の別名です。
    /// </summary>
    public class BasicUnitPriceNameAliasElement : StringValueBaseElement
    {
        public BasicUnitPriceNameAliasElement() { }
        public BasicUnitPriceNameAliasElement(string value) : base(value) { }
    }
}
