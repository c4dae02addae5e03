/*
 * Yardstick year, a string of exactly four characters.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class YardstickYearElement : YearBaseElement
    {
        [JsonConstructor]
        public YardstickYearElement() { }
        public YardstickYearElement(string value) : base(value) { }
    }
}
