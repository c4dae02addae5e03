/*
 * Year string for a price table standard that must be exactly four characters long.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class PriceTableStandardYearElement : YearBaseElement
    {
        [JsonConstructor]
        public PriceTableStandardYearElement() { }
        public PriceTableStandardYearElement(string value) : base(value) { }
    }
}
