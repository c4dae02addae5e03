/*
 * Holds a price table month string that must be exactly two characters.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableMonth
    public sealed class PriceTableMonthElement : MonthBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PriceTableMonthElement() { }

        public PriceTableMonthElement(string value) : base(value)
        {

        }
    }
}
