/*
 * 基礎単価階層分類.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public sealed class BasicUnitPriceHierarchyCategoryTypeElement : BaseElement, Privizo.Common.ICloneable<BasicUnitPriceHierarchyCategoryTypeElement>
    {
        private BasicUnitPriceHierarchyCategoryType value;
        public BasicUnitPriceHierarchyCategoryType Value
        {
            get => this.value;
            // Prism's SetProperty stores the value and raises PropertyChanged only when it differs
            // from the current one.
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public BasicUnitPriceHierarchyCategoryTypeElement() { }
        /// <summary>
        /// Writes the field directly, so no change notification fires while the element is being
        /// built.
        /// </summary>
        public BasicUnitPriceHierarchyCategoryTypeElement(BasicUnitPriceHierarchyCategoryType value) { this.value = value; }
        /// <summary>A code from the database: any int is cast unchecked.</summary>
        public BasicUnitPriceHierarchyCategoryTypeElement(int value) { this.value = (BasicUnitPriceHierarchyCategoryType)value; }
        /// <summary>
        /// Clones through the enum constructor, so the copy starts with the same value and none of
        /// this element's PropertyChanged subscribers.
        /// </summary>
        public BasicUnitPriceHierarchyCategoryTypeElement Clone() => new BasicUnitPriceHierarchyCategoryTypeElement(this.Value);
        /// <summary>
        /// Gives the enum's numeric code as text, so a member whose value is 3 yields "3", not its
        /// name.
        /// </summary>
        public override string ToString() => ((int)this.Value).ToString();
    }
}
