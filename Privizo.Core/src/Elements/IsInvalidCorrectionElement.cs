/*
 * Holds the invalid correction flag as a bool, accepting an int or a bool at construction.
 */
namespace Privizo.Core.Elements
{
    public class IsInvalidCorrectionElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsInvalidCorrectionElement()
        {
        }

        public IsInvalidCorrectionElement(int value) : base(value)
        {
        }

        public IsInvalidCorrectionElement(bool value) : base(value)
        {
        }
    }
}
