/*
 * Wraps a price table code string, relying on VariableCodeBaseElement for any checks.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // PriceTableCode
    public class PriceTableCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PriceTableCodeElement() { }

        public PriceTableCodeElement(string value) : base(value)
        {
        }
    }
}
