/*
 * Flags whether an item has an error, as a bool kept by BoolValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    public sealed class HasErrorElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public HasErrorElement()
        {
        }

        public HasErrorElement(bool value) : base(value)
        {
        }
    }
}
