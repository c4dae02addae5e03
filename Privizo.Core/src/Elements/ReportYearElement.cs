/*
 * Report year as a string that must be exactly four characters.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class ReportYearElement : YearBaseElement
    {
        [JsonConstructor]
        public ReportYearElement() { }
        public ReportYearElement(string value) : base(value) { }
    }
}
