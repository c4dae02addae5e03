/*
 * Holds a basic unit price's type as a BasicUnitPriceType value.
 */
using Privizo.Types;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 基礎単価の種類です。
    /// </summary>
    public class BasicUnitPriceTypeElement : ValueBaseElement<BasicUnitPriceType>
    {
        public BasicUnitPriceTypeElement() { }
        public BasicUnitPriceTypeElement(BasicUnitPriceType value) : base(value) { }
        /// <summary>
        /// Casts any int to the enum unchecked, so a code with no matching member is still stored
        /// as given.
        /// </summary>
        public BasicUnitPriceTypeElement(int value) : base((BasicUnitPriceType)value) { }
    }
}
