/*
 * Holds a machine loss revision as a short, with any checks left to RevisionBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // VariableRevision
    public class MachineLossRevisionElement : RevisionBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MachineLossRevisionElement() { }

        public MachineLossRevisionElement(short value) : base(value)
        {

        }
    }
}
