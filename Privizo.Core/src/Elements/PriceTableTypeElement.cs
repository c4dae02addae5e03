/*
 * Holds a changeable PriceTableType, built from an int or the enum, and written out as its number.
 */
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public sealed class PriceTableTypeElement : BaseElement
    {
        private PriceTableType value;

        public PriceTableType Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        public PriceTableTypeElement() { }

        public PriceTableTypeElement(int value)
        {
            // The cast keeps any int unchecked, and ToString returns that same number, so an
            // element built from 2 prints "2".
            this.Value = (PriceTableType)value;
        }

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PriceTableTypeElement(PriceTableType value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return ((int)Value).ToString();
        }
    }
}
