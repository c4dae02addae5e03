/*
 * Holds a machine loss month string that must be exactly two characters.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableMonth
    public class MachineLossMonthElement : MonthBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineLossMonthElement() { }

        public MachineLossMonthElement(string value) : base(value)
        {

        }
    }
}
