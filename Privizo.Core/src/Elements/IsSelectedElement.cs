/*
 * Flags whether an item is selected; unlike most flags here, it takes only a bool.
 */
namespace Privizo.Core.Elements
{
    public class IsSelectedElement : BoolValueBaseElement, Privizo.Common.ICloneable<IsSelectedElement>
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public IsSelectedElement()
        {
        }

        public IsSelectedElement(bool value) : base(value)
        {
        }

        public IsSelectedElement Clone() => new IsSelectedElement(Value);
    }
}
