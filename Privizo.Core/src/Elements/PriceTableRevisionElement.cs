/*
 * Revision number of a price table, held as a short by RevisionBaseElement, which rejects
 * negatives at construction.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class PriceTableRevisionElement : RevisionBaseElement
    {
        [JsonConstructor]
        public PriceTableRevisionElement() { }
        public PriceTableRevisionElement(short value) : base(value) { }
    }
}
