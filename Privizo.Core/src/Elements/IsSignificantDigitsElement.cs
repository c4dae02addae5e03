/*
 * Flags whether significant digits apply, built from an int or a bool, and can be cloned.
 */
using Privizo.Common;

namespace Privizo.Core.Elements
{
    public class IsSignificantDigitsElement : BoolValueBaseElement, ICloneable<IsSignificantDigitsElement>
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsSignificantDigitsElement()
        {
        }

        public IsSignificantDigitsElement(int value) : base(value)
        {
        }

        public IsSignificantDigitsElement(bool value) : base(value)
        {
        }

        public IsSignificantDigitsElement Clone()
        {
            // Returns a separate instance with the current value, so changing the copy leaves this
            // one untouched.
            return new IsSignificantDigitsElement(Value);
        }
    }
}
