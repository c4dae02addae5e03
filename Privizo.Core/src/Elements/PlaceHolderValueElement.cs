/*
 * Holds a placeholder value as a plain string, adding no checks to StringValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    public sealed class PlaceHolderValueElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PlaceHolderValueElement()
        {
        }

        public PlaceHolderValueElement(string value) : base(value)
        {
        }
    }
}
