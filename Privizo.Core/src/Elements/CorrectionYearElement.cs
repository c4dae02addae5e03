/*
 * 補正年.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// The year of a correction as a string through YearBaseElement; Clone copies it through the
    /// Value setter.
    /// </summary>
    public sealed class CorrectionYearElement : YearBaseElement, Privizo.Common.ICloneable<CorrectionYearElement>
    {
        [JsonConstructor]
        public CorrectionYearElement() { }
        public CorrectionYearElement(string value) : base(value) { }
        public CorrectionYearElement Clone() => new CorrectionYearElement { Value = this.Value };
    }
}
