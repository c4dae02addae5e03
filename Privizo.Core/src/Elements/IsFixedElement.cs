/*
 * Flags whether a value is fixed, accepting an int or a bool at construction.
 */
namespace Privizo.Core.Elements
{
    public class IsFixedElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsFixedElement()
        {
        }

        public IsFixedElement(int value) : base(value)
        {
        }

        public IsFixedElement(bool value) : base(value)
        {
        }
    }
}
