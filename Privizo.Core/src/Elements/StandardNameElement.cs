/*
 * Standard name string; StandardNameBaseElement throws when the constructor receives null.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class StandardNameElement : StandardNameBaseElement
    {
        [JsonConstructor]
        public StandardNameElement() { }
        public StandardNameElement(string value) : base(value) { }
    }
}
