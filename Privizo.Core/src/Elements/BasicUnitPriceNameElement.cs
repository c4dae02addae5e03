/*
 * 基礎単価名称.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A string element for the name of a basic unit price; its value is stored by
    /// StringValueBaseElement.
    /// </summary>
    public sealed class BasicUnitPriceNameElement : StringValueBaseElement, Privizo.Common.ICloneable<BasicUnitPriceNameElement>
    {
        [JsonConstructor]
        public BasicUnitPriceNameElement() { }
        public BasicUnitPriceNameElement(string value) : base(value) { }
        /// <summary>
        /// The copy is built with the parameterless constructor and then the Value setter, and
        /// sharing the immutable string keeps both elements independent.
        /// </summary>
        public BasicUnitPriceNameElement Clone() => new BasicUnitPriceNameElement { Value = this.Value };
    }
}
