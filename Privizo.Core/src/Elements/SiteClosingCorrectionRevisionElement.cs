/*
 * Revision of a site closing correction, a short that may not be negative when passed to the
 * constructor.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class SiteClosingCorrectionRevisionElement : RevisionBaseElement
    {
        [JsonConstructor]
        public SiteClosingCorrectionRevisionElement() { }
        public SiteClosingCorrectionRevisionElement(short value) : base(value) { }
    }
}
