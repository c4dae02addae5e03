/*
 * 工事種別.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Wraps a ConstructionType enum value; the constructors set the field directly, and later
    /// assignments through Value call SetProperty.
    /// </summary>
    public sealed class ConstructionTypeElement : BaseElement, Privizo.Common.ICloneable<ConstructionTypeElement>
    {
        private ConstructionType value;
        public ConstructionType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public ConstructionTypeElement() { }
        public ConstructionTypeElement(ConstructionType value) { this.value = value; }
        /// <summary>A code from the database: any int is cast unchecked.</summary>
        public ConstructionTypeElement(int value) { this.value = (ConstructionType)value; }
        public ConstructionTypeElement Clone() => new ConstructionTypeElement(this.Value);
        /// <summary>
        /// Gives the underlying int as text, so a value built from int 4 prints "4" whether or not
        /// 4 is a defined member.
        /// </summary>
        public override string ToString() => ((int)this.Value).ToString();
    }
}
