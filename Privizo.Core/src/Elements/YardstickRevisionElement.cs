/*
 * Yardstick revision, a short that may not be negative at construction.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class YardstickRevisionElement : RevisionBaseElement
    {
        [JsonConstructor]
        public YardstickRevisionElement() { }
        public YardstickRevisionElement(short value) : base(value) { }
    }
}
