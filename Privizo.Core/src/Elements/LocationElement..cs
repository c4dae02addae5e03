/*
 * Holds a location string with no checks beyond StringValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    public class LocationElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public LocationElement()
        {
        }

        public LocationElement(string value) : base(value)
        {
        }
    }
}
