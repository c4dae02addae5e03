/*
 * Flags whether overall quantity applies, takes an int or a bool, and supports cloning.
 */
using Privizo.Common;

namespace Privizo.Core.Elements
{
    public class IsOverallQuantityElement : BoolValueBaseElement, ICloneable<IsOverallQuantityElement>
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsOverallQuantityElement()
        {
        }

        public IsOverallQuantityElement(int value) : base(value)
        {
        }

        public IsOverallQuantityElement(bool value) : base(value)
        {
        }

        public IsOverallQuantityElement Clone()
        {
            // Returns a new instance holding the current value, independent of this one
            // afterwards.
            return new IsOverallQuantityElement(Value);
        }
    }
}
