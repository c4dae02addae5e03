/*
 * Holds input check text as a plain string with no checks of its own.
 */
namespace Privizo.Core.Elements
{
    public sealed class InputCheckElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public InputCheckElement()
        {
        }

        public InputCheckElement(string value) : base(value)
        {
        }
    }
}
