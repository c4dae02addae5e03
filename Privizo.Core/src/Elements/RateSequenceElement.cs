/*
 * Sequence number of a rate, held as a short with no range check.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class RateSequenceElement : ShortValueBaseElement
    {
        [JsonConstructor]
        public RateSequenceElement() { }
        public RateSequenceElement(short value) : base(value) { }
    }
}
