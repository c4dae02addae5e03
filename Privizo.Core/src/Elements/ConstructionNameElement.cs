/*
 * 工事名.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A string element for a construction name; Clone uses the Value setter on a fresh element, so
    /// edits to the copy stay separate.
    /// </summary>
    public sealed class ConstructionNameElement : StringValueBaseElement, Privizo.Common.ICloneable<ConstructionNameElement>
    {
        [JsonConstructor]
        public ConstructionNameElement() { }
        public ConstructionNameElement(string value) : base(value) { }
        public ConstructionNameElement Clone() => new ConstructionNameElement { Value = this.Value };
    }
}
