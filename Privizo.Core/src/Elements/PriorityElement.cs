/*
 * Priority stored as a long through LongValueBaseElement, with no range check here.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class PriorityElement : LongValueBaseElement
    {
        [JsonConstructor]
        public PriorityElement() { }
        public PriorityElement(long value) : base(value) { }
    }
}
