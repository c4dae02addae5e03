/*
 * Orderer category code of a yardstick, handed to VariableCodeBaseElement as given.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class YardstickOrdererCategoryCodeElement : VariableCodeBaseElement
    {
        [JsonConstructor]
        public YardstickOrdererCategoryCodeElement() { }
        public YardstickOrdererCategoryCodeElement(string value) : base(value) { }
    }
}
