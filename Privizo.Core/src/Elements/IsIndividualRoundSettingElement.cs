/*
 * Flags whether the rounding setting is individual; it takes an int or a bool and can be cloned.
 */
using Privizo.Common;

namespace Privizo.Core.Elements
{
    public class IsIndividualRoundSettingElement : BoolValueBaseElement,  ICloneable<IsIndividualRoundSettingElement>
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsIndividualRoundSettingElement()
        {
        }

        public IsIndividualRoundSettingElement(int value) : base(value)
        {
        }

        public IsIndividualRoundSettingElement(bool value) : base(value)
        {
        }

        public IsIndividualRoundSettingElement Clone()
        {
            // The clone takes the current value as a separate instance, so editing one leaves the
            // other unchanged.
            return new IsIndividualRoundSettingElement(Value);
        }
    }
}
