/*
 * Holds a node value as a long, using LongValueBaseElement for storage and text.
 */
using Privizo.Core.Elements;

namespace Privizo.Core.Elements
{
    public class NodeElement : LongValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public NodeElement()
        {
        }

        public NodeElement(long value) : base(value)
        {
        }
    }
}
