/*
 * 条件コード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A string element for a condition code; Clone copies the text onto a new element through the
    /// Value setter.
    /// </summary>
    public sealed class ConditionCodeElement : StringValueBaseElement, Privizo.Common.ICloneable<ConditionCodeElement>
    {
        [JsonConstructor]
        public ConditionCodeElement() { }
        public ConditionCodeElement(string value) : base(value) { }
        public ConditionCodeElement Clone() => new ConditionCodeElement { Value = this.Value };
    }
}
