/*
 * Price table year, a string that YearBaseElement requires to be exactly four characters.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class PriceTableYearElement : YearBaseElement
    {
        [JsonConstructor]
        public PriceTableYearElement() { }
        public PriceTableYearElement(string value) : base(value) { }
    }
}
