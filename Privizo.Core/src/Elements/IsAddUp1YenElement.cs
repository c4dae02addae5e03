/*
 * Holds a bool flag that can be built from an int or a bool and can be cloned.
 */
using Privizo.Common;

namespace Privizo.Core.Elements
{
    public class IsAddUp1YenElement : BoolValueBaseElement, ICloneable<IsAddUp1YenElement>
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsAddUp1YenElement()
        {
        }

        public IsAddUp1YenElement(int value) : base(value)
        {
        }

        public IsAddUp1YenElement(bool value) : base(value)
        {
        }

        public IsAddUp1YenElement Clone()
        {
            // Returns a separate instance with the current value, so later changes to either one
            // stay apart.
            return new IsAddUp1YenElement(Value);
        }
    }
}
