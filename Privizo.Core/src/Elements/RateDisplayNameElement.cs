/*
 * Display name of a rate, an unchecked string that may be null or empty.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class RateDisplayNameElement : StringValueBaseElement
    {
        [JsonConstructor]
        public RateDisplayNameElement() { }
        public RateDisplayNameElement(string value) : base(value) { }
    }
}
