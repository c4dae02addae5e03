/*
 * 補正月.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// The month of a correction as a string through MonthBaseElement; Clone uses the Value setter.
    /// </summary>
    public sealed class CorrectionMonthElement : MonthBaseElement, Privizo.Common.ICloneable<CorrectionMonthElement>
    {
        [JsonConstructor]
        public CorrectionMonthElement() { }
        public CorrectionMonthElement(string value) : base(value) { }
        public CorrectionMonthElement Clone() => new CorrectionMonthElement { Value = this.Value };
    }
}
