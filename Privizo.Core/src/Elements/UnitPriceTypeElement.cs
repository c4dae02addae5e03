/*
 * Holds a UnitPriceType set from the enum or from an int cast without range checks; ToString gives
 * the member name, or the number when the int matches no member.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public class UnitPriceTypeElement : BaseElement
    {
        private UnitPriceType value;
        public UnitPriceType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }
        [JsonConstructor]
        public UnitPriceTypeElement() { }
        public UnitPriceTypeElement(int value) { this.Value = (UnitPriceType)value; }
        public UnitPriceTypeElement(UnitPriceType value) { this.Value = value; }
        public override string ToString() { return this.Value.ToString(); }
    }
}
