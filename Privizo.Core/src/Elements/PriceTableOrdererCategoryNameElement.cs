/*
 * Holds a price table orderer category name as a plain string with no checks of its own.
 */
namespace Privizo.Core.Elements
{
    public sealed class PriceTableOrdererCategoryNameElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PriceTableOrdererCategoryNameElement()
        {
        }

        public PriceTableOrdererCategoryNameElement(string value) : base(value)
        {
        }
    }
}
