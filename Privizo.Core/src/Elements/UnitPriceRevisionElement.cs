/*
 * Unit price revision, a short the constructor rejects when negative.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class UnitPriceRevisionElement : RevisionBaseElement
    {
        [JsonConstructor]
        public UnitPriceRevisionElement() { }
        public UnitPriceRevisionElement(short value) : base(value) { }
    }
}
