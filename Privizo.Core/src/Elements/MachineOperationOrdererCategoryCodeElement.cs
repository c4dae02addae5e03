/*
 * Wraps a machine operation orderer category code and passes it straight to
 * VariableCodeBaseElement.
 */
namespace Privizo.Core.Elements
{
    public class MachineOperationOrdererCategoryCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineOperationOrdererCategoryCodeElement()
        {
        }

        public MachineOperationOrdererCategoryCodeElement(string value) : base(value)
        {
        }
    }
}
