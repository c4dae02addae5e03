/*
 * Holds the formula text used for an input check, stored as a plain string.
 */
namespace Privizo.Core.Elements
{
    public sealed class InputCheckFormulaElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public InputCheckFormulaElement()
        {
        }

        public InputCheckFormulaElement(string value) : base(value)
        {
        }
    }
}
