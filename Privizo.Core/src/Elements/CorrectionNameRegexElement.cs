/*
 * 補正名の正規表現.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Holds a regular expression as plain text; nothing in this class parses or checks it, and
    /// Clone copies the string.
    /// </summary>
    public sealed class CorrectionNameRegexElement : StringValueBaseElement, Privizo.Common.ICloneable<CorrectionNameRegexElement>
    {
        [JsonConstructor]
        public CorrectionNameRegexElement() { }
        public CorrectionNameRegexElement(string value) : base(value) { }
        public CorrectionNameRegexElement Clone() => new CorrectionNameRegexElement { Value = this.Value };
    }
}
