/*
 * Month string for a price table standard; any checks come from MonthBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class PriceTableStandardMonthElement : MonthBaseElement
    {
        [JsonConstructor]
        public PriceTableStandardMonthElement() { }
        public PriceTableStandardMonthElement(string value) : base(value) { }
    }
}
