/*
 * Report revision as a short; RevisionBaseElement's constructor throws on negatives.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class ReportRevisionElement : RevisionBaseElement
    {
        [JsonConstructor]
        public ReportRevisionElement() { }
        public ReportRevisionElement(short value) : base(value) { }
    }
}
