/*
 * Holds a machine operation month string that must be exactly two characters long.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableMonth
    public sealed class MachineOperationMonthElement : MonthBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineOperationMonthElement() { }

        public MachineOperationMonthElement(string value) : base(value)
        {

        }
    }
}
