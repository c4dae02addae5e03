/*
 * Wraps a notation code string, deferring any checks to VariableCodeBaseElement.
 */
namespace Privizo.Core.Elements
{
    public class NotationCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public NotationCodeElement()
        {
        }

        public NotationCodeElement(string value) : base(value)
        {
        }
    }
}
