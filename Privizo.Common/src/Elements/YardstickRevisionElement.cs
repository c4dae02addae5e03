/*
 * Holds a yardstick's revision number as a short through ValueBaseElement<short>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 歩掛の改訂番号です。
    /// </summary>
    public class YardstickRevisionElement : ValueBaseElement<short>
    {
        public YardstickRevisionElement() { }
        public YardstickRevisionElement(short value) : base(value) { }
    }
}
