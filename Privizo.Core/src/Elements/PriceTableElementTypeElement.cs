/*
 * Holds a changeable PriceTableElementType that is built only from the enum, which is also what
 * JSON supplies.
 */
using Privizo.Types;

namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // PriceTableElementTypeElement
    public sealed class PriceTableElementTypeElement : BaseElement
    {
        private PriceTableElementType value;
        public PriceTableElementType Value
        {
            get { return value; }
            set { this.SetProperty(ref this.value, value); }
        }

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PriceTableElementTypeElement(PriceTableElementType value)
        {
            Value = value;
        }

        public override string ToString()
        {
            // Writes the member name, whereas PriceTableTypeElement writes the number.
            return Value.ToString();
        }
    }
}
