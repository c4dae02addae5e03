/*
 * Wraps a machine operation standard category code string; the constructor passes the value to
 * VariableCodeBaseElement and adds no checks.
 */
namespace Privizo.Core.Elements
{
    /// <summary>
    /// 区分[DataBase用]
    /// VariableCode
    /// </summary>
    public class MachineOperationStandardCategoryCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineOperationStandardCategoryCodeElement()
        {
        }

        public MachineOperationStandardCategoryCodeElement(string value) : base(value)
        {
        }
    }
}
