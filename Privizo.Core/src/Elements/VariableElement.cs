/*
 * Variable kept as an unchecked string.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class VariableElement : StringValueBaseElement
    {
        [JsonConstructor]
        public VariableElement() { }
        public VariableElement(string value) : base(value) { }
    }
}
