/*
 * Flags whether an item has a warning, built on BoolValueBaseElement with no extra rules.
 */
namespace Privizo.Core.Elements
{
    public sealed class HasWarningElement : BoolValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public HasWarningElement()
        {
        }

        public HasWarningElement(bool value) : base(value)
        {
        }
    }
}
