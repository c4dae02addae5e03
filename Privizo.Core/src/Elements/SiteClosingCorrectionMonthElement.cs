/*
 * Month of a site closing correction, a string validated, if at all, by MonthBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class SiteClosingCorrectionMonthElement : MonthBaseElement
    {
        [JsonConstructor]
        public SiteClosingCorrectionMonthElement() { }
        public SiteClosingCorrectionMonthElement(string value) : base(value) { }
    }
}
