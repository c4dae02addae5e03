/*
 * Flags whether a condition is a link source, built from an int or a bool through
 * BoolValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    public class IsConditionLinkSourceElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsConditionLinkSourceElement()
        {
        }

        public IsConditionLinkSourceElement(int value) : base(value)
        {
        }

        public IsConditionLinkSourceElement(bool value) : base(value)
        {
        }
    }
}
