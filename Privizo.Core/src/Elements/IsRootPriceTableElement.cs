/*
 * Flags whether a price table is the root one, accepting an int or a bool.
 */
namespace Privizo.Core.Elements
{
    public class IsRootPriceTableElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsRootPriceTableElement()
        {
        }

        public IsRootPriceTableElement(int value) : base(value)
        {
        }

        public IsRootPriceTableElement(bool value) : base(value)
        {
        }
    }
}
