/*
 * Guid identifier with a private setter, assigned only by the value constructor and set directly
 * rather than through SetProperty.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public sealed class StackIdElement : BaseElement
    {
        public Guid Value { get; private set; }
        [JsonConstructor]
        public StackIdElement() { }
        public StackIdElement(Guid value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
