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

        /// <summary>
        /// 算定単価 (a calculated basic unit price, whose price the aggregate panel does not let the user
        /// change). No master or code rule in this tree marks a basic unit price code as calculated, so no
        /// code is one; the panel locks estimated unit prices by their type.
        /// </summary>
        public bool IsCalculationBasicUnitPrice() => false;
    }
}
