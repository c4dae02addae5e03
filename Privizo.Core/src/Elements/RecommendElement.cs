/*
 * Recommend flag built from a bool or an int; the int is passed unchanged to BoolValueBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class RecommendElement : BoolValueBaseElement
    {
        [JsonConstructor]
        public RecommendElement() { }
        public RecommendElement(int value) : base(value) { }
        public RecommendElement(bool value) : base(value) { }
    }

    
}
