/*
 * Wraps a display name string with no checks of its own; both constructors leave everything to
 * StringValueBaseElement.
 */
namespace Privizo.Core.Elements
{
    // 名称の定義.

    // 名称(VMで使用しており、モデルには値を入れない)
    public sealed class DisplayNameElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public DisplayNameElement()
        {
        }

        public DisplayNameElement(string value) : base(value)
        {
        }
    }
}
