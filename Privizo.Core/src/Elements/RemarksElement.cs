/*
 * Free-text remarks string, stored as given with no length or null check.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class RemarksElement : StringValueBaseElement
    {
        [JsonConstructor]
        public RemarksElement() { }
        public RemarksElement(string value) : base(value) { }
    }
}
