/*
 * Holds a StackType fixed once built: the setter is private, and the parameterless constructor is
 * private and marked for Json.NET.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public sealed class StackTypeElement : BaseElement
    {
        [JsonConstructor]
        private StackTypeElement() { }
        public StackType Value { get; private set; }
        public StackTypeElement(StackType value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
