/*
 * 補正種別.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Carries a CorrectionType enum value; the constructors write the field directly and skip
    /// SetProperty, which only the Value setter calls.
    /// </summary>
    public sealed class CorrectionTypeElement : BaseElement, Privizo.Common.ICloneable<CorrectionTypeElement>
    {
        private CorrectionType value;
        public CorrectionType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public CorrectionTypeElement() { }
        public CorrectionTypeElement(CorrectionType value) { this.value = value; }
        /// <summary>A code from the database: any int is cast unchecked.</summary>
        public CorrectionTypeElement(int value) { this.value = (CorrectionType)value; }
        public CorrectionTypeElement Clone() => new CorrectionTypeElement(this.Value);
        /// <summary>
        /// Prints the underlying integer, for example "1" for a value built from 1, rather than the
        /// member name.
        /// </summary>
        public override string ToString() => ((int)this.Value).ToString();
    }
}
