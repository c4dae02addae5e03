/*
 * 補正アイコンファイル名.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Keeps the file name of a correction's icon as text; Clone copies that string onto a new
    /// element through the setter.
    /// </summary>
    public sealed class CorrectionIconFileNameElement : StringValueBaseElement, Privizo.Common.ICloneable<CorrectionIconFileNameElement>
    {
        [JsonConstructor]
        public CorrectionIconFileNameElement() { }
        public CorrectionIconFileNameElement(string value) : base(value) { }
        public CorrectionIconFileNameElement Clone() => new CorrectionIconFileNameElement { Value = this.Value };
    }
}
