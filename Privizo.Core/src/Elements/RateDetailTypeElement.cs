/*
 * Wraps a RateDetailType.EnumRateDetailType; writes go through SetProperty, and ToString gives the
 * enum member's name.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public sealed class RateDetailTypeElement : BaseElement
    {
        private RateDetailType.EnumRateDetailType value;
        public RateDetailType.EnumRateDetailType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public RateDetailTypeElement() { }
        /// <summary>
        /// Assigns through the property, so construction takes the same path as any later change.
        /// </summary>
        public RateDetailTypeElement(RateDetailType.EnumRateDetailType value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
