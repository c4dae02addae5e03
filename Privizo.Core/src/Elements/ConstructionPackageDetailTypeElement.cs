/*
 * 施工パッケージ内訳種別.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Wraps a ConstructionPackageDetailType enum value; the property setter calls SetProperty,
    /// while both constructors assign the field directly.
    /// </summary>
    public sealed class ConstructionPackageDetailTypeElement : BaseElement, Privizo.Common.ICloneable<ConstructionPackageDetailTypeElement>
    {
        private ConstructionPackageDetailType value;
        public ConstructionPackageDetailType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public ConstructionPackageDetailTypeElement() { }
        /// <summary>
        /// Takes the enum value as it is.
        /// </summary>
        public ConstructionPackageDetailTypeElement(ConstructionPackageDetailType value) { this.value = value; }
        /// <summary>A code from the database: any int is cast unchecked.</summary>
        public ConstructionPackageDetailTypeElement(int value) { this.value = (ConstructionPackageDetailType)value; }
        public ConstructionPackageDetailTypeElement Clone() => new ConstructionPackageDetailTypeElement(this.Value);
        /// <summary>
        /// Writes the integer code rather than the member name, so an element built from int 5
        /// prints "5" even when no member has that value, and the text converts back through the
        /// int constructor.
        /// </summary>
        public override string ToString() => ((int)this.Value).ToString();
    }
}
