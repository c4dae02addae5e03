/*
 * Holds an input selection sequence as a short that may be null, with no range checks.
 */
namespace Privizo.Core.Elements
{
    public sealed class InputSelectionSequenceElement : NullableShortValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public InputSelectionSequenceElement() { }

        public InputSelectionSequenceElement(short? value) : base(value)
        {
            
            
        }
    }
}
