/*
 * Holds a path string, with no checks beyond StringValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 階層パス
    public sealed class PathElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PathElement()
        {
        }

        public PathElement(string value) : base(value)
        {
        }
    }
}
