/*
 * 補正対象.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Wraps a CorrectionTargetType enum value; assignments through Value call SetProperty, while
    /// both constructors store the value directly.
    /// </summary>
    public sealed class CorrectionTargetElement : BaseElement, Privizo.Common.ICloneable<CorrectionTargetElement>
    {
        private CorrectionTargetType value;
        public CorrectionTargetType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public CorrectionTargetElement() { }
        public CorrectionTargetElement(CorrectionTargetType value) { this.value = value; }
        /// <summary>A code from the database: any int is cast unchecked.</summary>
        public CorrectionTargetElement(int value) { this.value = (CorrectionTargetType)value; }
        public CorrectionTargetElement Clone() => new CorrectionTargetElement(this.Value);
        /// <summary>
        /// Emits the numeric code, so a target built from int 2 prints "2", matching what the int
        /// constructor accepts.
        /// </summary>
        public override string ToString() => ((int)this.Value).ToString();
    }
}
