/*
 * Holds the alternative correction flag as a bool, accepting an int or a bool, with any int
 * conversion done by BoolValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    public class IsAlternativeCorrectionElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsAlternativeCorrectionElement()
        {
        }

        public IsAlternativeCorrectionElement(int value) : base(value)
        {
        }

        public IsAlternativeCorrectionElement(bool value) : base(value)
        {
        }
    }
}
