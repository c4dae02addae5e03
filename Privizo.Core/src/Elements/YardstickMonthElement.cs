/*
 * Yardstick month string built on MonthBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class YardstickMonthElement : MonthBaseElement
    {
        [JsonConstructor]
        public YardstickMonthElement() { }
        public YardstickMonthElement(string value) : base(value) { }
    }
}
