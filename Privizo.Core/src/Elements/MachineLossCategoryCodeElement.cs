/*
 * Wraps a machine loss category code, deferring any checks to VariableCodeBaseElement and adding
 * none.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableCode
    public class MachineLossCategoryCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineLossCategoryCodeElement() { }

        public MachineLossCategoryCodeElement(string value) : base(value)
        {

        }
    }
}
