/*
 * Value of a variable, stored as a plain string with no checks.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class VariableValueElement : StringValueBaseElement
    {
        [JsonConstructor]
        public VariableValueElement() { }
        public VariableValueElement(string value) : base(value) { }
    }
}
