/*
 * Standard category code of a yardstick, passed unchanged to VariableCodeBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class YardstickStandardCategoryCodeElement : VariableCodeBaseElement
    {
        [JsonConstructor]
        public YardstickStandardCategoryCodeElement() { }
        public YardstickStandardCategoryCodeElement(string value) : base(value) { }
    }
}
