/*
 * Rate held as text and read back as a decimal.
 */
using Newtonsoft.Json;
using Privizo.Common.Utility;

namespace Privizo.Core.Elements
{
    public sealed class RateElement : StringValueBaseElement
    {
        [JsonConstructor]
        public RateElement() { }
        public RateElement(string value) : base(value) { }
        /// <summary>
        /// decimal.ToString keeps the scale and uses the current culture's separator, so 1.50m is
        /// stored as "1.50" where the separator is a point.
        /// </summary>
        public RateElement(decimal value) : base(value.ToString()) { }

        /// <summary>
        /// Yields zero whenever TryParseRoundDecimal reports failure.
        /// </summary>
        public decimal ToDecimal()
        {
            return this.Value.TryParseRoundDecimal(out decimal ret) ? ret : decimal.Zero;
        }
    }
}
