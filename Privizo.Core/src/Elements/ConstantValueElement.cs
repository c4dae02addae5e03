/*
 * 定数値.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A constant value kept as text rather than as a number; Clone copies the string onto a new
    /// element.
    /// </summary>
    public sealed class ConstantValueElement : StringValueBaseElement, Privizo.Common.ICloneable<ConstantValueElement>
    {
        [JsonConstructor]
        public ConstantValueElement() { }
        public ConstantValueElement(string value) : base(value) { }
        public ConstantValueElement Clone() => new ConstantValueElement { Value = this.Value };
    }
}
