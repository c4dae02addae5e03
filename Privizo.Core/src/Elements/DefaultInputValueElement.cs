/*
 * 既定の入力値.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A default input value kept as text; Clone assigns it to a new element through Value, so the
    /// two stay independent.
    /// </summary>
    public sealed class DefaultInputValueElement : StringValueBaseElement, Privizo.Common.ICloneable<DefaultInputValueElement>
    {
        [JsonConstructor]
        public DefaultInputValueElement() { }
        public DefaultInputValueElement(string value) : base(value) { }
        public DefaultInputValueElement Clone() => new DefaultInputValueElement { Value = this.Value };
    }
}
