/*
 * 基礎単価改定回.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// The revision number of a basic unit price, held as a short through RevisionBaseElement.
    /// </summary>
    public sealed class BasicUnitPriceRevisionElement : RevisionBaseElement, Privizo.Common.ICloneable<BasicUnitPriceRevisionElement>
    {
        [JsonConstructor]
        public BasicUnitPriceRevisionElement() { }
        public BasicUnitPriceRevisionElement(short value) : base(value) { }
        /// <summary>
        /// Clone passes the short to the constructor, so the copy is a separate element with the
        /// same revision number.
        /// </summary>
        public BasicUnitPriceRevisionElement Clone() => new BasicUnitPriceRevisionElement(this.Value);
    }
}
