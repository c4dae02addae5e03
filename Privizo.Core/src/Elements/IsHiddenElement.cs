/*
 * Flags whether an item is hidden, built from an int or a bool.
 */
namespace Privizo.Core.Elements
{
    public class IsHiddenElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsHiddenElement()
        {
        }

        public IsHiddenElement(int value) : base(value)
        {
        }

        public IsHiddenElement(bool value) : base(value)
        {
        }
    }
}
