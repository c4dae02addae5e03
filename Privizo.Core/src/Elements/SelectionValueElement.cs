/*
 * Value of a selection entry as an unchecked string.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class SelectionValueElement : StringValueBaseElement
    {
        [JsonConstructor]
        public SelectionValueElement() { }
        public SelectionValueElement(string value) : base(value) { }
    }
}
