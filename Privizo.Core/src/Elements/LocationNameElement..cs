/*
 * Holds a location display name as a plain string with no checks of its own.
 */
namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // 表示名
    public sealed class LocationNameElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public LocationNameElement()
        {
        }

        public LocationNameElement(string value) : base(value)
        {
        }
    }
}
