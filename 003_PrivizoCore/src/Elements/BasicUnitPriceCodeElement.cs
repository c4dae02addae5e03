/*
 * 基礎単価コード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class BasicUnitPriceCodeElement : VariableCodeBaseElement, Privizo.Common.ICloneable<BasicUnitPriceCodeElement>
    {
        [JsonConstructor]
        public BasicUnitPriceCodeElement() { }
        public BasicUnitPriceCodeElement(string value) : base(value) { }
        public BasicUnitPriceCodeElement Clone() => new BasicUnitPriceCodeElement { Value = this.Value };
    }
}
