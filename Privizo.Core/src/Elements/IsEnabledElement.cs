/*
 * Flags whether an item is enabled, taking an int or a bool that BoolValueBaseElement converts.
 */
namespace Privizo.Core.Elements
{
    public class IsEnabledElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsEnabledElement()
        {
        }

        public IsEnabledElement(int value) : base(value)
        {
        }

        public IsEnabledElement(bool value) : base(value)
        {
        }
    }
}
