/*
 * 条件項目の値.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A condition item's value kept as text; Clone builds a separate element holding the same
    /// immutable string.
    /// </summary>
    public sealed class ConditionItemValueElement : StringValueBaseElement, Privizo.Common.ICloneable<ConditionItemValueElement>
    {
        [JsonConstructor]
        public ConditionItemValueElement() { }
        public ConditionItemValueElement(string value) : base(value) { }
        public ConditionItemValueElement Clone() => new ConditionItemValueElement { Value = this.Value };
    }
}
