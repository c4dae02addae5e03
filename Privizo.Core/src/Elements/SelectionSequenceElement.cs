/*
 * Sequence of a selection entry as a short, with no range check.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class SelectionSequenceElement : ShortValueBaseElement
    {
        [JsonConstructor]
        public SelectionSequenceElement() { }
        public SelectionSequenceElement(short value) : base(value) { }
    }
}
