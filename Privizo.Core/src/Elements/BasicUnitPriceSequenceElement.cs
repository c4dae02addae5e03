/*
 * 基礎単価連番.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// The sequence number of a basic unit price, stored as a short by ShortValueBaseElement.
    /// </summary>
    public sealed class BasicUnitPriceSequenceElement : ShortValueBaseElement, Privizo.Common.ICloneable<BasicUnitPriceSequenceElement>
    {
        [JsonConstructor]
        public BasicUnitPriceSequenceElement() { }
        public BasicUnitPriceSequenceElement(short value) : base(value) { }
        /// <summary>
        /// Clone copies the short by value through the constructor, giving an independent element.
        /// </summary>
        public BasicUnitPriceSequenceElement Clone() => new BasicUnitPriceSequenceElement(this.Value);
    }
}
