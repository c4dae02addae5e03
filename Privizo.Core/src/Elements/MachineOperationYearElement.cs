/*
 * Holds a machine operation year string, with any checks left to YearBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableYear
    public sealed class MachineOperationYearElement : YearBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineOperationYearElement() { }

        public MachineOperationYearElement(string value) : base(value)
        {

        }
    }
}
