/*
 * Flags whether a price table is the PDF special kind, built from an int or a bool.
 */
namespace Privizo.Core.Elements
{
    public class IsPDFSpecialPriceTableElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsPDFSpecialPriceTableElement() {}

        public IsPDFSpecialPriceTableElement(int value) : base(value) { }

        public IsPDFSpecialPriceTableElement(bool value) : base(value) { }
    }
}
