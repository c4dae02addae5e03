/*
 * Pairs an orderer code with a name element created along with the instance; the constructor sets
 * the name after the base takes the code.
 */
namespace Privizo.Core.Elements
{
    public sealed class OrdererCodeElement : VariableCodeBaseElement
    {
        public Element<string> OrdererName { get; } = new Element<string>();

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public OrdererCodeElement()
        {
        }

        public OrdererCodeElement(string codeValue,string nameValue) : base(codeValue)
        {
            OrdererName.Value = nameValue;
        }
    }
}
