/*
 * Rate formula kept as an unchecked string; nothing here parses or evaluates it.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class RateFormulaElement : StringValueBaseElement
    {
        [JsonConstructor]
        public RateFormulaElement() { }
        public RateFormulaElement(string value) : base(value) { }
    }
}
