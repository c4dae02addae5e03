/*
 * Unit price that may be absent: null input stores null text, HasValue is false for null or empty
 * text, and ToDecimal then returns null.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Common.Utility;

namespace Privizo.Core.Elements
{
    public sealed class UnitPriceNullableElement : UnitPriceElement
    {
        [JsonConstructor]
        private UnitPriceNullableElement() : base() { }
        public UnitPriceNullableElement(decimal? value = null) :
            base(value == null ? null : value.ToString())
        { }

        public bool HasValue { get => !string.IsNullOrEmpty(this.Value); }

        /// <summary>
        /// Hides rather than overrides the base method, so a reference typed as UnitPriceElement
        /// still calls the version that returns zero.
        /// </summary>
        public decimal? ToDecimal()
        {
            return string.IsNullOrEmpty(this.Value) ? null : (decimal?)this.Value.ConvertToRoundDecimal();
        }
        /// <summary>
        /// Gives, e.g., "Class:UnitPriceNullableElement, Value=12.5".
        /// </summary>
        public override string ToString()
        {
            return "Class:" + this.GetType().Name + ", Value=" + this.Value;
        }

    }
}
