/*
 * 基礎単価規格.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A string element for the standard name of a basic unit price.
    /// </summary>
    public sealed class BasicUnitPriceStandardNameElement : StringValueBaseElement, Privizo.Common.ICloneable<BasicUnitPriceStandardNameElement>
    {
        [JsonConstructor]
        public BasicUnitPriceStandardNameElement() { }
        public BasicUnitPriceStandardNameElement(string value) : base(value) { }
        /// <summary>
        /// Clone uses the parameterless constructor plus the Value setter rather than the string
        /// constructor, so both elements hold the same immutable string.
        /// </summary>
        public BasicUnitPriceStandardNameElement Clone() => new BasicUnitPriceStandardNameElement { Value = this.Value };
    }
}
