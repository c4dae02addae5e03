/*
 * Flags whether proportional distribution applies; the sealed class takes an int or a bool and
 * adds no rules of its own.
 */
namespace Privizo.Core.Elements
{
    public sealed class IsProportionalDistributionElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsProportionalDistributionElement()
        {
        }

        public IsProportionalDistributionElement(int value) : base(value)
        {
        }

        public IsProportionalDistributionElement(bool value) : base(value)
        {
        }
    }
}
