/*
 * Report month string, with any validation coming from MonthBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class ReportMonthElement : MonthBaseElement
    {
        [JsonConstructor]
        public ReportMonthElement() { }
        public ReportMonthElement(string value) : base(value) { }
    }
}
