/*
 * Holds a basic unit price's revision number as a short, handed straight to
 * ValueBaseElement<short>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価の改訂番号です。
    /// </summary>
    public class BasicUnitPriceRevisionElement : ValueBaseElement<short>
    {
        public BasicUnitPriceRevisionElement() { }
        public BasicUnitPriceRevisionElement(short value) : base(value) { }
    }
}
