/*
 * 補正コード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A correction code stored by VariableCodeBaseElement; Clone copies it onto a new element
    /// through Value.
    /// </summary>
    public sealed class CorrectionCodeElement : VariableCodeBaseElement, Privizo.Common.ICloneable<CorrectionCodeElement>
    {
        [JsonConstructor]
        public CorrectionCodeElement() { }
        public CorrectionCodeElement(string value) : base(value) { }
        public CorrectionCodeElement Clone() => new CorrectionCodeElement { Value = this.Value };
    }
}
