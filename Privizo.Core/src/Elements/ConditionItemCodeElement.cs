/*
 * 条件項目コード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A string element for a condition item code; Clone creates a new element and assigns the
    /// source's Value to it.
    /// </summary>
    public sealed class ConditionItemCodeElement : StringValueBaseElement, Privizo.Common.ICloneable<ConditionItemCodeElement>
    {
        [JsonConstructor]
        public ConditionItemCodeElement() { }
        public ConditionItemCodeElement(string value) : base(value) { }
        public ConditionItemCodeElement Clone() => new ConditionItemCodeElement { Value = this.Value };
    }
}
