/*
 * Wraps a display order as a long, with change notification and text form supplied by
 * LongValueBaseElement, and no range enforced.
 */
using Privizo.Core.Elements;

namespace Privizo.Core.Elements
{
    // 区分[DataBase用]
    // 表示順(VMで使用しており、モデルには値を入れない)

    public sealed class DisplayOrderElement : LongValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public DisplayOrderElement()
        {
        }

        public DisplayOrderElement(long value) : base(value)
        {
        }
    }
}
