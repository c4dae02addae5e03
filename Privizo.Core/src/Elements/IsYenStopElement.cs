/*
 * Holds the yen stop flag, built from an int or a bool, with Clone for a detached copy.
 */
using Privizo.Common;

namespace Privizo.Core.Elements
{
    public class IsYenStopElement : BoolValueBaseElement, ICloneable<IsYenStopElement>
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsYenStopElement()
        {
        }

        public IsYenStopElement(int value) : base(value)
        {
        }

        public IsYenStopElement(bool value) : base(value)
        {
        }

        public IsYenStopElement Clone()
        {
            // The copy keeps only the current value.
            return new IsYenStopElement(Value);
        }
    }
}
