/*
 * Yardstick code passed unchanged to VariableCodeBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class YardstickCodeElement : VariableCodeBaseElement
    {
        [JsonConstructor]
        public YardstickCodeElement() { }
        public YardstickCodeElement(string value) : base(value) { }
    }
}
