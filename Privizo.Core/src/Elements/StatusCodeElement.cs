/*
 * Status code kept as an unchecked string.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class StatusCodeElement : StringValueBaseElement
    {
        [JsonConstructor]
        public StatusCodeElement() { }
        public StatusCodeElement(string value) : base(value) { }
    }
}
