/*
 * 補正名.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A string element for a correction name; Clone copies the text onto a fresh element through
    /// Value.
    /// </summary>
    public sealed class CorrectionNameElement : StringValueBaseElement, Privizo.Common.ICloneable<CorrectionNameElement>
    {
        [JsonConstructor]
        public CorrectionNameElement() { }
        public CorrectionNameElement(string value) : base(value) { }
        public CorrectionNameElement Clone() => new CorrectionNameElement { Value = this.Value };
    }
}
