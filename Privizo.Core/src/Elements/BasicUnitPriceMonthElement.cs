/*
 * 基礎単価月.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Derives from MonthBaseElement rather than StringValueBaseElement, unlike the month elements
    /// in the common library.
    /// </summary>
    public sealed class BasicUnitPriceMonthElement : MonthBaseElement, Privizo.Common.ICloneable<BasicUnitPriceMonthElement>
    {
        [JsonConstructor]
        public BasicUnitPriceMonthElement() { }
        public BasicUnitPriceMonthElement(string value) : base(value) { }
        /// <summary>
        /// Returns a new element holding this one's Value, set through the initializer.
        /// </summary>
        public BasicUnitPriceMonthElement Clone() => new BasicUnitPriceMonthElement { Value = this.Value };
    }
}
