/*
 * Holds a machine loss year string, deferring any checks to YearBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableYear
    public class MachineLossYearElement : YearBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineLossYearElement() { }

        public MachineLossYearElement(string value) : base(value)
        {

        }
    }
}
