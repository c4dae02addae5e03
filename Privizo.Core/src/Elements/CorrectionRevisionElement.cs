/*
 * 補正改定回.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// The revision number of a correction, held as a short by RevisionBaseElement; Clone passes
    /// that short to the constructor.
    /// </summary>
    public sealed class CorrectionRevisionElement : RevisionBaseElement, Privizo.Common.ICloneable<CorrectionRevisionElement>
    {
        [JsonConstructor]
        public CorrectionRevisionElement() { }
        public CorrectionRevisionElement(short value) : base(value) { }
        public CorrectionRevisionElement Clone() => new CorrectionRevisionElement(this.Value);
    }
}
