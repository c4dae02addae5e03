/*
 * Quantity kept as text and read back as a decimal by ToDecimal.
 */
using Newtonsoft.Json;
using Privizo.Common.Utility;

namespace Privizo.Core.Elements
{
    public sealed class QuantityElement : StringValueBaseElement
    {
        [JsonConstructor]
        public QuantityElement() { }
        public QuantityElement(string value) : base(value) { }
        public QuantityElement(decimal value) : base(value.ToString()) { }

        /// <summary>
        /// Returns zero when TryParseRoundDecimal fails, so unreadable text cannot be told apart
        /// from a real zero quantity.
        /// </summary>
        public decimal ToDecimal()
        {
            return this.Value.TryParseRoundDecimal(out decimal ret) ? ret : decimal.Zero;
        }
    }


}
