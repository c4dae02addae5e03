/*
 * Holds a name string that NameBaseElement rejects only when null.
 */
namespace Privizo.Core.Elements
{
    // 名称
    public sealed class NameElement : NameBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public NameElement()
        {
        }

        public NameElement(string value) : base(value)
        {
        }
    }
}
