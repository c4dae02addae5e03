/*
 * Orderer category code of a stack area, handed unchanged to VariableCodeBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class StackAreaOrdererCategoryCodeElement : VariableCodeBaseElement
    {
        [JsonConstructor]
        public StackAreaOrdererCategoryCodeElement() : base() { }
        public StackAreaOrdererCategoryCodeElement(string value) : base(value) { }
    }
}
