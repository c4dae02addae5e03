/*
 * 基礎単価種別.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Wraps a BasicUnitPriceType enum value; assignments through Value call SetProperty.
    /// </summary>
    public sealed class BasicUnitPriceTypeElement : BaseElement, Privizo.Common.ICloneable<BasicUnitPriceTypeElement>
    {
        private BasicUnitPriceType value;
        public BasicUnitPriceType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public BasicUnitPriceTypeElement() { }
        /// <summary>
        /// Both constructors write the field directly, so SetProperty is not called when an element
        /// is built.
        /// </summary>
        public BasicUnitPriceTypeElement(BasicUnitPriceType value) { this.value = value; }
        /// <summary>A code from the database: any int is cast unchecked.</summary>
        public BasicUnitPriceTypeElement(int value) { this.value = (BasicUnitPriceType)value; }
        public BasicUnitPriceTypeElement Clone() => new BasicUnitPriceTypeElement(this.Value);
        /// <summary>
        /// Writes the numeric code, not the member name: new
        /// BasicUnitPriceTypeElement(7).ToString() gives "7" even when 7 names no member.
        /// </summary>
        public override string ToString() => ((int)this.Value).ToString();
    }
}
