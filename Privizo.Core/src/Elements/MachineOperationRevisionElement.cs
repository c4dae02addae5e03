/*
 * Holds a machine operation revision as a short, leaving any checks to RevisionBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableRevision
    public sealed class MachineOperationRevisionElement : RevisionBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineOperationRevisionElement() { }

        public MachineOperationRevisionElement(short value) : base(value)
        {

        }
    }
}
