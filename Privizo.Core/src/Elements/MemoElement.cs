/*
 * Holds free memo text as a string with no checks of its own.
 */
namespace Privizo.Core.Elements
{
    public class MemoElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MemoElement()
        {
        }

        public MemoElement(string value) : base(value)
        {
        }
    }
}
