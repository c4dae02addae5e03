/*
 * Year of a site closing correction, a string of exactly four characters.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class SiteClosingCorrectionYearElement : YearBaseElement
    {
        [JsonConstructor]
        public SiteClosingCorrectionYearElement() { }
        public SiteClosingCorrectionYearElement(string value) : base(value) { }
    }
}
