/*
 * Stack area revision, a short that the constructor rejects when negative.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class StackAreaRevisionElement : RevisionBaseElement
    {
        [JsonConstructor]
        public StackAreaRevisionElement() { }
        public StackAreaRevisionElement(short value) : base(value) { }
    }
}
