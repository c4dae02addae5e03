/*
 * Flags whether an item is visible, taking an int or a bool that BoolValueBaseElement converts.
 */
namespace Privizo.Core.Elements
{
    public class IsVisibleElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsVisibleElement()
        {
        }

        public IsVisibleElement(int value) : base(value)
        {
        }

        public IsVisibleElement(bool value) : base(value)
        {
        }
    }
}
