/*
 * Flags whether an item is a lower classification, built from an int or a bool through
 * BoolValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    public class IsLowerClassificationElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsLowerClassificationElement()
        {
        }

        public IsLowerClassificationElement(int value) : base(value)
        {
        }

        public IsLowerClassificationElement(bool value) : base(value)
        {
        }
    }
}
