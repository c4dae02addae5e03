/*
 * Unit price stored as text; the decimal constructor keeps the scale, so 1200.50m becomes
 * "1200.50" in a culture whose separator is a point.
 */
using Newtonsoft.Json;
using Privizo.Common.Utility;

namespace Privizo.Core.Elements
{
    public class UnitPriceElement : StringValueBaseElement
    {
        [JsonConstructor]
        public UnitPriceElement() { }
        public UnitPriceElement(string value) : base(value) { }
        public UnitPriceElement(decimal value) : base(value.ToString()) { }
        /// <summary>
        /// Returns zero whenever TryParseRoundDecimal fails.
        /// </summary>
        public decimal ToDecimal()
        {
            return this.Value.TryParseRoundDecimal(out decimal ret) ? ret : decimal.Zero;
        }
    }
}
