/*
 * Wraps a machine operation code string, with any checks coming from VariableCodeBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableCode
    public class MachineOperationCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineOperationCodeElement() { }

        public MachineOperationCodeElement(string value) : base(value)
        { }
    }
}
