/*
 * Flags whether calculation is by rate only, built from an int or a bool, with Clone giving an
 * independent copy.
 */
using Privizo.Common;

namespace Privizo.Core.Elements
{
    public class IsRateOnlyCalculationElement : BoolValueBaseElement, ICloneable<IsRateOnlyCalculationElement>
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsRateOnlyCalculationElement()
        {
        }

        public IsRateOnlyCalculationElement(int value) : base(value)
        {
        }

        public IsRateOnlyCalculationElement(bool value) : base(value)
        {
        }

        public IsRateOnlyCalculationElement Clone()
        {
            // The clone starts from the current value and does not follow later changes.
            return new IsRateOnlyCalculationElement(Value);
        }
    }
}
