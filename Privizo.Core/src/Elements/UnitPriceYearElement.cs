/*
 * Unit price year, a string of exactly four characters.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class UnitPriceYearElement : YearBaseElement
    {
        [JsonConstructor]
        public UnitPriceYearElement() { }
        public UnitPriceYearElement(string value) : base(value) { }
    }
}
