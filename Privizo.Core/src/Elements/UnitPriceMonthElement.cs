using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class UnitPriceMonthElement : MonthBaseElement
    {
        [JsonConstructor]
        public UnitPriceMonthElement() { }
        public UnitPriceMonthElement(string value) : base(value) { }
    }
}
