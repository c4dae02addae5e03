/*
 * Holds a DocumentViewType that bound views can change, and writes it out as the enum member name.
 */
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public sealed class DocumentViewTypeElement : BaseElement
    {
        private DocumentViewType value;
        public DocumentViewType Value
        {
            get { return value; }
            // Set through SetProperty so bindings hear of changes, including the assignment made
            // by the constructor.
            set { this.SetProperty(ref this.value, value); }
        }

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public DocumentViewTypeElement(DocumentViewType value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
