/*
 * 条件名.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A string element for a condition title; Clone copies the text through the parameterless
    /// constructor and the setter.
    /// </summary>
    public sealed class ConditionTitleElement : StringValueBaseElement, Privizo.Common.ICloneable<ConditionTitleElement>
    {
        [JsonConstructor]
        public ConditionTitleElement() { }
        public ConditionTitleElement(string value) : base(value) { }
        public ConditionTitleElement Clone() => new ConditionTitleElement { Value = this.Value };
    }
}
