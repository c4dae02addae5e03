/*
 * Base for code elements; derived codes read MaxLength for their length check.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public abstract class CodeBaseElement : StringValueBaseElement
    {
        protected int MaxLength { get; set; } = 64;

        [JsonConstructor]
        public CodeBaseElement() { }
        protected CodeBaseElement(string value) : base(value) { }
    }
}
