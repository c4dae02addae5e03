/*
 * Orderer category code of a site closing correction; the string goes straight to
 * VariableCodeBaseElement and on to CodeBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class SiteClosingCorrectionOrdererCategoryCodeElement : VariableCodeBaseElement
    {
        [JsonConstructor]
        public SiteClosingCorrectionOrdererCategoryCodeElement() { }
        public SiteClosingCorrectionOrdererCategoryCodeElement(string value) : base(value) { }
    }
}
