/*
 * Revision of a price table standard, a short that RevisionBaseElement's constructor rejects when
 * negative.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class PriceTableStandardRevisionElement : RevisionBaseElement
    {
        [JsonConstructor]
        public PriceTableStandardRevisionElement() { }
        public PriceTableStandardRevisionElement(short value) : base(value) { }
    }
}
