/*
 * 補正値.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A decimal correction value; the constructor stores it directly, and later changes through
    /// Value go through SetProperty.
    /// </summary>
    public sealed class CorrectionValueElement : BaseElement, Privizo.Common.ICloneable<CorrectionValueElement>
    {
        private decimal value;
        public decimal Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public CorrectionValueElement() { }
        public CorrectionValueElement(decimal value) { this.value = value; }
        public CorrectionValueElement Clone() => new CorrectionValueElement(this.Value);
        /// <summary>
        /// Uses the current culture and keeps the decimal's scale, so 1.50m prints "1.50", or
        /// "1,50" under a comma-decimal culture.
        /// </summary>
        public override string ToString() => this.Value.ToString();
    }
}
