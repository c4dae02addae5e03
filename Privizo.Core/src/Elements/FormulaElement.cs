/*
 * Holds formula text as a string, with no checks beyond StringValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    public class FormulaElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public FormulaElement()
        {
        }

        public FormulaElement(string value) : base(value)
        {
        }
    }
}
