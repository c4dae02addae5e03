/*
 * Display text of a selection entry, stored as an unchecked string.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class SelectionDisplayValueElement : StringValueBaseElement
    {
        [JsonConstructor]
        public SelectionDisplayValueElement() { }
        public SelectionDisplayValueElement(string value) : base(value) { }
    }
}
