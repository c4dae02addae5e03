/*
 * Wraps a document string with no checks of its own, relying on StringValueBaseElement for
 * storage.
 */
using Privizo.Types;

namespace Privizo.Core.Elements
{
    public class DocumentElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public DocumentElement()
        {
        }

        public DocumentElement(string value) : base(value)
        {
        }
    }
}
