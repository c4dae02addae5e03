/*
 * Abstract layer over CodeBaseElement that adds no rules of its own.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public abstract class VariableCodeBaseElement : CodeBaseElement
    {
        [JsonConstructor]
        public VariableCodeBaseElement() { }
        protected VariableCodeBaseElement(string value) : base(value) { }
    }
}
