/*
 * 基礎単価年.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class BasicUnitPriceYearElement : YearBaseElement, Privizo.Common.ICloneable<BasicUnitPriceYearElement>
    {
        [JsonConstructor]
        public BasicUnitPriceYearElement() { }
        public BasicUnitPriceYearElement(string value) : base(value) { }
        /// <summary>
        /// Clone assigns the source's year string to a new element through the Value setter rather
        /// than through the string constructor.
        /// </summary>
        public BasicUnitPriceYearElement Clone() => new BasicUnitPriceYearElement { Value = this.Value };
    }
}
