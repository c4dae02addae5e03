/*
 * Typed string wrapper for the kana reading of a basic unit price name, with Value and ToString
 * inherited.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価名称のカナです。
    /// </summary>
    public class BasicUnitPriceNameKanaElement : StringValueBaseElement
    {
        public BasicUnitPriceNameKanaElement() { }
        public BasicUnitPriceNameKanaElement(string value) : base(value) { }
    }
}
