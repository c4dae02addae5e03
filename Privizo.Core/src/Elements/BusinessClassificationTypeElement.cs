/*
 * 業務区分.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Carries a BusinessClassificationType enum value; changes made through Value call
    /// SetProperty, while the constructors store the value directly.
    /// </summary>
    public sealed class BusinessClassificationTypeElement : BaseElement, Privizo.Common.ICloneable<BusinessClassificationTypeElement>
    {
        private BusinessClassificationType value;
        public BusinessClassificationType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public BusinessClassificationTypeElement() { }
        public BusinessClassificationTypeElement(BusinessClassificationType value) { this.value = value; }
        /// <summary>A code from the database: any int is cast unchecked.</summary>
        public BusinessClassificationTypeElement(int value) { this.value = (BusinessClassificationType)value; }
        public BusinessClassificationTypeElement Clone() => new BusinessClassificationTypeElement(this.Value);
        /// <summary>
        /// ToString gives the underlying int as text, so a value built from int 3 prints "3" and
        /// reads back through the int constructor unchanged.
        /// </summary>
        public override string ToString() => ((int)this.Value).ToString();
    }
}
